using System;
using System.Collections.Generic;

/// <summary>
/// The word collection: every answer the player has found, Skilled when found without a miss and
/// Unskilled otherwise. Saved by LevelController.
/// </summary>
[Serializable]
public class WordDataFormat
{
    [Serializable]
    public class WordItem : IScrollGridViewElementData
    {
        public string word;
        public WordStat state;
    }

    public List<WordItem> wordItems = new List<WordItem>();

    // A miss changes a word without a save; the next reveal reports it as a change.
    [NonSerialized]
    private bool isChanged;

    public WordItem Find(string word)
    {
        return wordItems.Find(x => AnswerInfo.Equals(x.word, word));
    }

    /// <summary>
    /// Adds the word or updates its state; true when the collection changed and needs saving.
    /// </summary>
    public bool RevealWord(string word, bool isMissed)
    {
        bool changed = isChanged;
        isChanged = false;
        WordStat state = isMissed ? WordStat.Unskilled : WordStat.Skilled;
        var item = Find(word);
        if (item == null)
        {
            wordItems.Add(new WordItem { word = word, state = state });
            return true;
        }
        if (item.state != state)
        {
            item.state = state;
            return true;
        }
        return changed;
    }

    /// <summary>
    /// Only collected words change: a Skilled word becomes Unskilled again.
    /// </summary>
    public void MissWord(string word)
    {
        var item = Find(word);
        if (item != null && item.state == WordStat.Skilled)
        {
            item.state = WordStat.Unskilled;
            isChanged = true;
        }
    }

    /// <summary>
    /// One item per word in the given order; words not collected yet come as Locked items.
    /// </summary>
    public List<WordItem> GetItemsByWords(List<string> words)
    {
        var items = new List<WordItem>();
        if (words != null)
        {
            foreach (var word in words)
            {
                items.Add(Find(word) ?? new WordItem { word = word, state = WordStat.Locked });
            }
        }
        return items;
    }
}
