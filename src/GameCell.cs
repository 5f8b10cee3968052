/*
 * Parses one level cell from a bracketed string: the bracket pair picks the type, and the text
 * inside becomes its word or number.
 */
using System.Linq;

public class GameCell
{
    private string rawValue;

    public GameCell(string rawString)
    {
        rawValue = rawString;
        ParseValues();
    }

    public GameCellType Type { get; set; }
    public int Number { get; set; }
    public string Word { get; set; }

    public bool IsAnswer { get { return Type == GameCellType.Answer; } }

    private void ParseValues()
    {
        Type = GameCellType.Empty;
        Number = 0;
        Word = null;

        // Null or one-character strings stay Empty, as does any string whose first and last
        // characters are not a matching pair.
        if (string.IsNullOrEmpty(rawValue) || rawValue.Length < 2)
        {
            return;
        }

        char head = rawValue.First();
        char tail = rawValue.Last();
        string content = rawValue.Substring(1, rawValue.Length - 2);

        if ('[' == head && ']' == tail)
        {
            Type = GameCellType.Barrier;
            Word = content;
        }
        else if ('(' == head && ')' == tail)
        {
            Type = GameCellType.Food;
            // Example: "(12)" gives a Food cell with Number 12; non-numeric content makes
            // int.Parse throw.
            Number = int.Parse(content);
        }
        else if ('<' == head && '>' == tail)
        {
            Type = GameCellType.Answer;
            Word = content;
        }
    }
}
