using System;
using System.Collections.Generic;

/// <summary>
/// Answer word with its letters; comparison and equality use only the word.
/// </summary>
public class AnswerInfo : IComparable<AnswerInfo>, IEquatable<AnswerInfo>
{
    public List<LetterInfo> letterInfos;

    public AnswerInfo()
    {
        letterInfos = new List<LetterInfo>();
    }

    public string word { get; set; }

    /// <summary>
    /// Counts letter infos, which may differ from word.Length if they are filled separately.
    /// </summary>
    public int NumLetters { get { return letterInfos.Count; } }

    public virtual void AddLetterInfo(LetterInfo letterInfo)
    {
        letterInfos.Add(letterInfo);
    }

    public void Clear()
    {
        letterInfos.Clear();
    }

    public int CompareTo(AnswerInfo other)
    {
        return CompareTo(this, other);
    }

    public bool Equals(AnswerInfo other)
    {
        return 0 == CompareTo(other);
    }

    public static bool Equals(AnswerInfo infoA, AnswerInfo infoB)
    {
        return 0 == CompareTo(infoA, infoB);
    }

    public static int CompareTo(AnswerInfo infoA, AnswerInfo infoB)
    {
        if (null == infoA)
        {
            // Null sorts before any instance; two nulls are equal.
            return null == infoB ? 0 : -1;
        }
        else if (null == infoB)
        {
            return 1;
        }

        return CompareTo(infoA.word, infoB.word);
    }

    #region String comparison to speeding up the data parsing
    public static bool Equals(string x, string y)
    {
        return 0 == CompareTo(x, y);
    }

    public static int CompareTo(string x, string y)
    {
        // If x is null, then check if y is also null or not.
        if (null == x)
        {
            return null == y ? 0 : -1;
        }

        // If x is not null, but y is null, then x is greater.
        if (null == y)
        {
            return 1;
        }

        // If x is longer that y, return 1.
        if (x.Length > y.Length)
        {
            return 1;
        }

        // If x is shorter than y, return -1.
        if (x.Length < y.Length)
        {
            return -1;
        }

        // Length are equals, check string values.
        return String.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
    }
    #endregion
}

class AnswerInfoComparer : IComparer<AnswerInfo>
{
    public int Compare(AnswerInfo infoA, AnswerInfo infoB)
    {
        return AnswerInfo.CompareTo(infoA, infoB);
    }
}
