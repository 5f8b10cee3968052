/*
 * Collects one level's answer infos, correct and wrong alike. Set and Add both append.
 * GetAllAnswers builds a new list of words, while GetAllAnswerInfos returns the internal list
 * itself, so callers' changes show up here.
 */
using System.Collections.Generic;

public class MiscLevelInfo {
    private List<MiscAnswerInfo> moleAnswers;

    public MiscLevelInfo(){
        moleAnswers = new List<MiscAnswerInfo>();
    }

    public int NumberOfAnswers {
        get
        {
            return moleAnswers.Count;
        }
    }

    public void Set(MiscAnswerInfo answerInfo)
    {
        moleAnswers.Add(answerInfo);
    }

    public void Add(MiscAnswerInfo answerInfo)
    {
        moleAnswers.Add(answerInfo);
    }

    public List<string> GetAllAnswers()
    {
        return moleAnswers.ConvertAll(x => x.Word);
    }

    public List<MiscAnswerInfo> GetAllAnswerInfos()
    {
        return moleAnswers;
    }
}
