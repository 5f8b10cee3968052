/// <summary>
/// Holds a word and whether it is a correct answer; NumberOfWords returns the word's character
/// count.
/// </summary>
public class MiscAnswerInfo {
    public MiscAnswerInfo(string word, bool isCorrect = true)
    {
        Word = word;
        IsAnswer = isCorrect;
    }

	public string Word { 
        get;
        protected set; 
	}

	public int NumberOfWords { 
		get { 
			return Word.Length;
		}
	}

    // 是否是一个正确的答案
    public bool IsAnswer {
        get;
        protected set;
	}
}
