/*
 * Holds one word level, generic over its answer type: the level letters, answers keyed by word, a
 * list of valid words and counts derived from them. Answers and valid words skip duplicates, and
 * GetFirstLongestAnswer picks an answer by AnswerInfo comparison.
 */
using System;
using System.Collections.Generic;

public class LevelInfo<T> where T: AnswerInfo {

    // 关卡ID
    public string id;

    // 关卡名称
    public string name;
	
	// 关卡所有字母
	public string letters;

	// 关卡的所有答案（答案表）
    public Dictionary<string, T> answerInfos;

    // 关卡的所有合法词（可能包含部分答案）
    public List<string> validWords;

    // 答案词
    public List<string> guideWords;

	// 是否新手关卡
	public bool isGuideLevel;
	public bool isEndless;
    // 是否显示问号
    public string unkownChar;
    public bool isHideChar;

    public string editedBy;
	
	public LevelInfo(){
        answerInfos = new Dictionary<string, T>();
        validWords = new List<string>();
	}
	
	// 转化为正例的关卡信息
	public static string Transfer(string letters)
    {
		// Trims and upper-cases, e.g. " abc " becomes "ABC".
		return letters.Trim().ToUpper();
	}
	
	// （关卡）字母数
	public int NumLetters { 		
		get { 
            // Throws when letters was never set.
            return letters.Length;
		}
	}
	
	// （关卡）答案数
	public int NumAnswers {
		get {
			return answerInfos.Count;
		}
	}
	
	// （关卡）有效词数
	public int NumValidWords
    {
		get {
			return validWords.Count;
		}
	}

    // 添加一条答案（关卡）
    public virtual void AddAnswerInfo(T answerInfo)
    {
        // 不添加重复的答案
        if (!answerInfos.ContainsKey(answerInfo.word))
        { 
            answerInfos.Add(answerInfo.word, answerInfo);
        }
	}
	
	// 添加一条有效词（关卡）
	public virtual void AddValidWord(string validWord)
    {
        // 不添加重复的有效词
        if(!validWords.Exists( x => x == validWord))
        {
            validWords.Add(validWord);
        }
	}

    // 清除所有答案、有效词
    public void Clear()
    {
        answerInfos.Clear();
        validWords.Clear();
    }
    
    // 是否包含答案
	public bool ContainsAnswer(string answer)
    {
        return answerInfos.ContainsKey(answer);
	}

    // 获取第一个最长单词
    public string GetFirstLongestAnswer()
    {
        // A pair replaces the current pick only when CompareTo returns exactly -1, so on ties the
        // earlier entry in dictionary enumeration order stays. With no answers the result is null.
        T longestWord = null;
        foreach(var pair in answerInfos)
        {
            if(null != longestWord)
            {
                if (longestWord.CompareTo(pair.Value) == -1)
                {
                    longestWord = pair.Value;
                }
            }
            else
            {
                longestWord = pair.Value;
            }
        }
        return null == longestWord ? null : longestWord.word;
    }

    // （关卡）答案字母数
    public int NumAnswersLetters
    {
        get
        {
            int result = 0;
            foreach(var item in answerInfos)
            {
                string answer = item.Key;
                // Sums the key lengths, so answers "CAT" and "DOGS" give 7.
                result += answer.Length;
            }
            return result;
        }
    }
}
