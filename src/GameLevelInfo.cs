/*
 * Reads a level from JSON in one of two layouts: the cross layout handled by the base
 * CrossLevelInfo, or the normal layout read here. CopyFromJSON chooses a layout by IsCrossLevel,
 * so that flag must be set before it runs; LazyLoadFromJSON sets it from "type" before calling the
 * base loader. The normal path fills id, letters, guide words, valid words and answers, and gives
 * each answer letter a bonus type from the "bonus" object.
 */
using System.Collections.Generic;
using SimpleJSON;

public class GameLevelInfo : CrossLevelInfo
{
    public bool IsCrossLevel { get; protected set; }

    public override void LazyLoadFromJSON(JSONNode jsonNode)
    {
        if (jsonNode["type"] != null)
        {
            // Only type 1 marks a cross level; any other number or a missing field means normal.
            switch (jsonNode["type"].AsInt)
            {
            case 1:
                IsCrossLevel = true;
                break;
            default:
                IsCrossLevel = false;
                break;
            }
        }
        else
        {
            IsCrossLevel = false;
        }

        base.LazyLoadFromJSON(jsonNode);
    }

    protected override void CopyFromJSON(JSONNode jsonNode)
    {
        // A null node leaves all fields as they were.
        if (jsonNode != null)
        {
            if (IsCrossLevel)
            {
                base.CopyFromJSON(jsonNode);
            }
            else
            {
                CopyFromJSONForNormal(jsonNode);
            }
        }
    }

    protected void CopyFromJSONForNormal(JSONNode jsonNode)
    {
        id = (string)jsonNode["id"];
        isGuideLevel = jsonNode["is_guide_level"].AsBool;
        editedBy = (string)jsonNode["editedBy"];

        letters = LevelInfo<CrossAnswerInfo>.Transfer((string)jsonNode["letters"]);

        unkownChar = (string)jsonNode["unkown_char"];
        // Any non-empty unkown_char turns on hidden-character mode.
        isHideChar = !string.IsNullOrEmpty(unkownChar);

        // guideWords is replaced only when the field is present; otherwise it keeps its earlier
        // value.
        if (jsonNode["guide_words"] != null)
        {
            this.guideWords = new List<string>();
            foreach (JSONNode node in jsonNode["guide_words"].AsArray)
            {
                guideWords.Add(LevelInfo<CrossAnswerInfo>.Transfer(node.Value));
            }
        }

        foreach (JSONNode node in jsonNode["validWords"].AsArray)
        {
            AddValidWord(LevelInfo<CrossAnswerInfo>.Transfer(node.Value));
        }

        // Maps a bonus key to per-letter bonus types. Lookups at 152 use the Transfer output, so a
        // key matches only when it is in that same form.
        Dictionary<string, int[]> dictBonusConfiguration = new Dictionary<string, int[]>();
        if (jsonNode["bonus"] != null)
        {
            foreach (var bonus in jsonNode["bonus"].AsObject)
            {
                List<int> indices = new List<int>();
                foreach (JSONNode index in bonus.Value.AsArray)
                {
                    indices.Add(index.AsInt);
                }
                dictBonusConfiguration[bonus.Key] = indices.ToArray();
            }
        }

        foreach (JSONNode node in jsonNode["answers"].AsArray)
        {
            CrossAnswerInfo crossAnswer = new CrossAnswerInfo();
            crossAnswer.word = LevelInfo<CrossAnswerInfo>.Transfer(node.Value);
            int[] indexes = null;
            if (dictBonusConfiguration.ContainsKey(crossAnswer.word))
            {
                indexes = dictBonusConfiguration[crossAnswer.word];
            }

            for (int i = 0; i < crossAnswer.word.Length; i++)
            {
                char cword = crossAnswer.word[i];
                LetterInfo letter = new LetterInfo();
                letter.letterChar = cword;
                // The bonus array can be shorter than the word. For word CAT with bonus [0,2], C
                // gets 0, A gets 2 and T keeps the default.
                if (indexes != null && i < indexes.Length)
                {
                    letter.SetBonusType(indexes[i]);
                }

                crossAnswer.AddLetterInfo(letter);
            }
            AddAnswerInfo(crossAnswer);
        }
    }

    public void SetLevelOrdinal(int levelOrdinal)
    {
        // Ordinal 12 gives the name "Level 12".
        this.name = string.Format("Level {0}", levelOrdinal);
    }
}
