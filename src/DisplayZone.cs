using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board of answer cells that checks each swiped word: an answer is revealed, a valid word that is
/// no answer is an extra word, anything else is a miss. It keeps the combos, misses, hints, the
/// hangman and the saved progress of the level, and tells the rest through events.
/// </summary>
public abstract class DisplayZone<T> : MonoBehaviour where T : AnswerInfo
{
    public RectTransform myRectTransform;
    public Hangman hangman;
    // 额外词飞向奖励按钮的图标
    public GameObject extraWordStar;

    protected IDisplayZoneLayout<T> layout;
    protected LevelInfo<T> levelInfo;
    protected List<WordAnswer> wordAnswers = new List<WordAnswer>();

    // 本关滑出的单词及次数
    protected Dictionary<string, int> swipedWords = new Dictionary<string, int>();

    protected int remainingAnswers;
    // 没有保存的进度，本关从头开始
    protected bool isNewProgress;
    protected bool isFinished;
    protected bool isHiddenCharFound;

    protected int miss;
    /// <summary>
    /// Answers found in a row; a miss sets it back to 0.
    /// </summary>
    protected int combo;
    /// <summary>
    /// Misses in a row; a found answer sets it back to 0.
    /// </summary>
    protected int comboMiss;
    protected int useHintCount;

    protected static bool isFirstOperation = true;

    public bool isHangmanSuccessful
    {
        get { return null != hangman && null != layout && layout.HasHangman && hangman.Status == HangmanStatus.Success; }
    }

    #region Persist
    protected abstract List<string> GetUnleashedExtraWords();
    protected abstract void AddExtraWord(string extraWord);
    protected abstract string[] GetLevelProgress();
    protected abstract void SaveLevelProgress();
    protected abstract void ClearLevelProgress();
    #endregion

    protected abstract void TryShowHintTip();
    protected abstract bool canShowMakeIt();

    protected virtual void Awake()
    {
        if (null == myRectTransform)
        {
            myRectTransform = GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Each listener added here is removed in Deinitialize with the same type.
    /// </summary>
    public virtual void Initialize()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>("operationBegan", OnOperationBegan);
        Reg.EventDispatcher.AddEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("showHint", OnShowHint);
    }

    /// <summary>
    /// The cells stay with the layout; the next SetLayout or the scene's end disposes of them.
    /// </summary>
    public virtual void Deinitialize()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("operationBegan", OnOperationBegan);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("showHint", OnShowHint);
    }

    /// <summary>
    /// Builds the level's cells, restores its saved progress (one entry per answer in layout
    /// order) and starts the level's counters from zero.
    /// </summary>
    public void SetLayout(IDisplayZoneLayout<T> layout)
    {
        if (null != this.layout)
        {
            this.layout.Recycle();
        }
        this.layout = layout;
        levelInfo = layout.GetLevelInfo();
        layout.SetParent(myRectTransform);
        layout.BuildAnswers();
        layout.Layout();
        wordAnswers = layout.GetAnswers() ?? new List<WordAnswer>();

        swipedWords.Clear();
        miss = 0;
        combo = 0;
        comboMiss = 0;
        useHintCount = 0;
        isFinished = false;

        string[] progress = GetLevelProgress();
        // Progress saved for another layout (a different answer count) is ignored.
        isNewProgress = progress == null || progress.Length != wordAnswers.Count;
        if (!isNewProgress)
        {
            for (int i = 0; i < wordAnswers.Count; i++)
            {
                if (!string.IsNullOrEmpty(progress[i]))
                {
                    wordAnswers[i].SetProgress(progress[i]);
                }
            }
        }
        remainingAnswers = wordAnswers.FindAll(x => !IsFound(x)).Count;

        OnSetup();

        // A hidden letter that no cell hides any more was found before; the pan shows it at once.
        isHiddenCharFound = false;
        if (levelInfo.isHideChar && !string.IsNullOrEmpty(levelInfo.unkownChar) && !wordAnswers.Exists(x => x.CheckHasHiddenChar()))
        {
            isHiddenCharFound = true;
            Reg.EventDispatcher.DispatchEventWith("showHiddenChar", false);
        }

        layout.PlayAppearAnimation();
    }

    protected virtual void OnSetup()
    {
        if (null != hangman)
        {
            hangman.SetActive(layout.HasHangman);
        }
    }

    /// <summary>
    /// An answer counts as found once every cell is shown and none only hides its letter.
    /// </summary>
    protected static bool IsFound(WordAnswer answer)
    {
        return answer.IsShown && !answer.CheckHasHiddenChar();
    }

    public bool IsAllShown()
    {
        return wordAnswers.TrueForAll(IsFound);
    }

    public WordAnswer FindWordAnswer(string word)
    {
        return wordAnswers.Find(x => AnswerInfo.Equals(x.answerInfo.word, word));
    }

    #region Operation
    protected virtual void OnOperationBegan(AppEvent evt)
    {
        if (isFirstOperation)
        {
            isFirstOperation = false;
            PlatformUtils.ReportFirstOperation();
        }
    }

    protected virtual void OnOperationEnded(AppEvent<string, int[]> evt)
    {
        CheckWord(evt.first, evt.second);
    }

    /// <summary>
    /// A single letter is no word and is not checked. An answer or extra word found before costs
    /// nothing: the answer only pops again.
    /// </summary>
    protected void CheckWord(string word, int[] indexes)
    {
        if (isFinished || null == layout || string.IsNullOrEmpty(word) || word.Length < 2)
        {
            return;
        }
        OnCheckOperation();

        int count;
        swipedWords.TryGetValue(word, out count);
        swipedWords[word] = count + 1;

        WordAnswer answer = FindWordAnswer(word);
        if (null != answer)
        {
            if (IsFound(answer))
            {
                answer.ShowAnswer();
            }
            else
            {
                MatchAnswer(answer);
            }
            return;
        }

        List<string> validWords = layout.GetValidWords();
        if (null != validWords && validWords.Exists(x => AnswerInfo.Equals(x, word)))
        {
            List<string> unleashedWords = GetUnleashedExtraWords();
            if (null == unleashedWords || !unleashedWords.Exists(x => AnswerInfo.Equals(x, word)))
            {
                AddExtraWord(word);
                SoundHelper.Correct(1);
                if (null != extraWordStar)
                {
                    Reg.EventDispatcher.DispatchEventWith<GameObject>("findExtraWord", extraWordStar);
                }
            }
            return;
        }

        Miss(word, indexes);
    }

    private void MatchAnswer(WordAnswer answer)
    {
        List<WordAnswer> foundBefore = wordAnswers.FindAll(IsFound);
        answer.ShowAnswer();

        ++combo;
        // "You made it" after a long run of misses, otherwise a compliment from the second answer
        // in a row: Yes, Great, Awesome, then Amazing.
        if (canShowMakeIt())
        {
            ShowCompliment(Compliment.ComplimentType.MakeIt);
        }
        else if (combo >= 2)
        {
            ShowCompliment((Compliment.ComplimentType)Mathf.Min(combo - 2, (int)Compliment.ComplimentType.Amazing));
        }
        comboMiss = 0;
        // The sound rises with the combo up to the fourth clip.
        SoundHelper.Correct(Mathf.Min(combo, 4));
        Reg.EventDispatcher.DispatchEventWith("comboChanged", combo);

        OnAnswersShown(foundBefore, true);
    }

    private void ShowCompliment(Compliment.ComplimentType type)
    {
        if (null != Compliment.instance)
        {
            Compliment.instance.Show(type);
        }
        OnCorrect(type);
    }

    private void Miss(string word, int[] indexes)
    {
        ++miss;
        ++comboMiss;
        combo = 0;
        ++ReportHelper.PlayMissCount;
        SoundHelper.Error();
        Reg.EventDispatcher.DispatchEventWith("comboChanged", combo);
        Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int[]>("checkAnswerFailed", word, indexes));
        // Total misses of the level, then misses in a row.
        Reg.EventDispatcher.DispatchEvent(new AppEvent<int, int>("gameTryWrongAnswer", miss, comboMiss));

        OnMiss(word);
        UpdateHangman(0, 1);
        TryShowHintTip();
    }

    /// <summary>
    /// Takes the answers found since foundBefore: a crossing answer whose cells all show now pops
    /// in too. A found answer with the hidden letter reveals it everywhere (rewarded when
    /// swiped). The level finishes once all are found, otherwise its progress is saved. False when
    /// nothing was found.
    /// </summary>
    private bool OnAnswersShown(List<WordAnswer> foundBefore, bool isSwiped)
    {
        foreach (var x in wordAnswers)
        {
            if (x.IsShown && !foundBefore.Contains(x))
            {
                x.CheckAllShown();
            }
        }
        List<WordAnswer> answers = wordAnswers.FindAll(x => IsFound(x) && !foundBefore.Contains(x));

        if (!isHiddenCharFound && levelInfo.isHideChar && !string.IsNullOrEmpty(levelInfo.unkownChar)
            && answers.Exists(x => x.answerInfo.word.IndexOf(levelInfo.unkownChar, System.StringComparison.OrdinalIgnoreCase) >= 0))
        {
            RevealHiddenChar(isSwiped);
            answers = wordAnswers.FindAll(x => IsFound(x) && !foundBefore.Contains(x));
        }

        if (answers.Count <= 0)
        {
            return false;
        }
        remainingAnswers = wordAnswers.FindAll(x => !IsFound(x)).Count;

        OnMatchAnswers(answers);
        Reg.EventDispatcher.DispatchEvent(new AppListEvent<WordAnswer>("answerMatched", answers));
        Reg.EventDispatcher.DispatchEvent("hintLightReset");
        UpdateHangman(isSwiped ? answers.Count : 0, 0);

        // An endless level never runs out of answers; its controller finishes it.
        if (remainingAnswers <= 0 && !levelInfo.isEndless)
        {
            FinishGame();
        }
        else
        {
            SaveLevelProgress();
        }
        return true;
    }

    private void RevealHiddenChar(bool isRewarded)
    {
        isHiddenCharFound = true;
        Reg.EventDispatcher.DispatchEventWith("showHiddenChar", true);
        string hiddenChar = levelInfo.unkownChar.ToUpper();
        wordAnswers.ForEach(x => x.ShowHidden(hiddenChar));

        if (isRewarded && null != Compliment.instance)
        {
            // Falls back to 5 diamonds when the server sends no "find_hidden_char" trigger.
            SimpleJSON.JSONNode node = MonoSingleton<ConfigController>.Instance.GetServerTrigger("find_hidden_char");
            int diamonds = (node != null && node["diamonds"] != null) ? node["diamonds"].AsInt : 5;
            if (diamonds > 0)
            {
                Compliment.instance.ShowSuccessAnimation("find_hidden_char", diamonds, myRectTransform);
            }
        }
    }
    #endregion

    #region Hint
    /// <summary>
    /// Hints the first answer not found yet. An endless level picks its own target through
    /// ShowHintByAnswer.
    /// </summary>
    private void OnShowHint(AppEvent<int> evt)
    {
        if (isFinished || null == levelInfo || levelInfo.isEndless)
        {
            return;
        }
        WordAnswer answer = wordAnswers.Find(x => !IsFound(x));
        if (null != answer)
        {
            ShowHint(answer, evt.data);
        }
    }

    public void ShowHintByAnswer(string word, int costDiamonds)
    {
        if (isFinished || string.IsNullOrEmpty(word))
        {
            return;
        }
        WordAnswer answer = FindWordAnswer(word);
        if (null != answer && !IsFound(answer))
        {
            ShowHint(answer, costDiamonds);
        }
    }

    /// <summary>
    /// The diamonds are taken here, once the hint is sure to show; "hintSucceed" carries the cost
    /// and the answer. A hint that completes answers counts them as found, without a compliment.
    /// </summary>
    protected void ShowHint(WordAnswer answer, int costDiamonds)
    {
        if (costDiamonds > 0)
        {
            if (CurrencyController.GetBalance() < costDiamonds)
            {
                return;
            }
            CurrencyController.ChangeBalanceBy(-costDiamonds);
            ReportHelper.BalanceChange("hint", -costDiamonds);
        }
        ReportHelper.Hint(costDiamonds > 0 ? "ok" : "free");

        List<WordAnswer> foundBefore = wordAnswers.FindAll(IsFound);
        answer.ShowHint();
        ++useHintCount;
        ++ReportHelper.PlayHintCount;

        OnHint(costDiamonds);
        Reg.EventDispatcher.DispatchEvent(new AppEvent<int, WordAnswer>("hintSucceed", costDiamonds, answer));
        Reg.EventDispatcher.DispatchEvent("hintLightReset");

        // With nothing found the hinted letter still has to be saved.
        if (!OnAnswersShown(foundBefore, false))
        {
            SaveLevelProgress();
        }
    }
    #endregion

    #region Hangman
    /// <summary>
    /// Found answers raise the hangman and misses lower it; with every answer found it is saved
    /// unless it already fell. OnHangmanSuccess runs when it turns successful.
    /// </summary>
    private void UpdateHangman(int successes, int failures)
    {
        if (null == hangman || null == layout || !layout.HasHangman)
        {
            return;
        }
        bool wasSuccessful = isHangmanSuccessful;
        if (failures > 0)
        {
            hangman.OnFailure(failures);
        }
        if (successes > 0)
        {
            hangman.OnSuccess(successes);
        }
        bool isAllShown = IsAllShown();
        if (isAllShown && hangman.RemaingTryCount > 0)
        {
            hangman.OnAllSuccess();
        }
        OnUpdateRemainingTryCount();
        if (!wasSuccessful && isHangmanSuccessful)
        {
            OnHangmanSuccess(isAllShown);
        }
    }

    protected virtual void OnUpdateRemainingTryCount()
    {
    }

    protected virtual void OnHangmanSuccess(bool isAllShown)
    {
    }
    #endregion

    #region Hooks
    protected virtual void OnCheckOperation()
    {
    }

    protected virtual void OnCorrect(Compliment.ComplimentType complimentType)
    {
    }

    protected virtual void OnMiss(string checkWord)
    {
    }

    protected virtual void OnHint(int costDiamonds)
    {
    }

    protected virtual void OnMatchAnswers(List<WordAnswer> answers)
    {
    }
    #endregion

    /// <summary>
    /// Ends the level once: its progress is cleared and "gameWillFinish" carries the misses.
    /// </summary>
    public void FinishGame()
    {
        if (isFinished)
        {
            return;
        }
        isFinished = true;
        OnFinishGame();
    }

    protected virtual void OnFinishGame()
    {
        ClearLevelProgress();
        Reg.EventDispatcher.DispatchEventWith("gameWillFinish", miss);
    }
}
