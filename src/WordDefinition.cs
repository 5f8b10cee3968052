/// <summary>
/// A word paired with its definition text, shown one per page by DictionaryDialog.
/// </summary>
public class WordDefinition
{
    public string Word { get; set; }

    public string Definition { get; set; }
}
