/*
 * Crossword-style level that stores its JSON node first and parses it only when PrepareLevel runs,
 * after which the node is dropped so later calls do nothing. Parsing fills the inherited level
 * fields, the grid size, the guide and valid words, and one answer per entry with a LetterInfo for
 * each character of its word.
 */
using System.Collections.Generic;
using SimpleJSON;

public class CrossLevelInfo : LevelInfo<CrossAnswerInfo>
{
	public int numY;
	public int numX;
	private JSONNode originJsonNode;

	public virtual void LazyLoadFromJSON(JSONNode jsonNode)
	{
		originJsonNode = jsonNode;
	}

	public virtual void PrepareLevel()
	{
		if (null != originJsonNode)
		{
			CopyFromJSON(originJsonNode);
			originJsonNode = null;
		}
	}

	protected virtual void CopyFromJSON(JSONNode jsonNode)
	{
		id = jsonNode["id"].Value;
		isGuideLevel = jsonNode["is_guide_level"].AsBool;
		editedBy = jsonNode["editedBy"];
		letters = Transfer(jsonNode["letters"]);
		numX = jsonNode["numX"];
		numY = jsonNode["numY"];
		unkownChar = jsonNode["unkown_char"];
        // A non-empty unkown_char value switches hidden-letter mode on.
        isHideChar = !string.IsNullOrEmpty(unkownChar);

        // guideWords is only rebuilt when the guide_words node is present.
        if (jsonNode["guide_words"] != null)
        {
            guideWords = new List<string>();
            foreach (JSONNode node in jsonNode["guide_words"].AsArray)
            {
                guideWords.Add(Transfer(node.Value));
            }
        }

		foreach (JSONNode node in jsonNode["validWords"].AsArray)
		{
			AddValidWord(Transfer(node.Value));
		}

		foreach (JSONNode node in jsonNode["answers"].AsArray)
		{
			CrossAnswerInfo answerInfo = new CrossAnswerInfo();
			answerInfo.word = Transfer(node["word"]);
			answerInfo.posX = node["posX"];
			answerInfo.posY = node["posY"];
			// "H" maps to Horizontal, "V" to Vertical and anything else to None, and
			// AddCrossAnswerInfo then discards answers with None.
			answerInfo.direction = (JSONNode)"H" == node["dir"] ? Direction.Horizontal :
				(JSONNode)"V" == node["dir"] ? Direction.Vertical : Direction.None;
			char letterChar;
			foreach (char letter in answerInfo.word)
			{
				letterChar = letter;
				LetterInfo letterInfo = new LetterInfo();
				letterInfo.letterChar = letterChar;
				answerInfo.AddLetterInfo(letterInfo);
			}

			AddCrossAnswerInfo(answerInfo);
		}
	}

	public void AddCrossAnswerInfo(CrossAnswerInfo answerInfo)
	{
		if (Direction.None != answerInfo.direction)
		{
			AddAnswerInfo(answerInfo);
		}
	}
}
