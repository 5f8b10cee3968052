/*
 * Game layer over DisplayZone for crossword answers. It routes the base-class hooks to
 * LevelController and LevelRecordController for progress, extra words, hangman state and per-level
 * stats, and it drives two guides. The swipe guide is timed by currentTime in Update. The hint-tip
 * trigger is rebuilt on each OnSetup and gets fresh hint and miss counts before each check. Misses
 * are counted in missDict against hidden answers of the same length and reported on Deinitialize,
 * pause and quit, so OnSetup must run before TryShowHintTip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WordRegion : DisplayZone<CrossAnswerInfo>
{
    /// <summary>
    /// Assigned in Awake and set to null in Deinitialize.
    /// </summary>
    public static WordRegion instance;

    protected TriggerObject<ShowHintTipTriggerContext> hintTipTrigger;
    protected ShowHintTipTriggerContext hintTipTriggerContext;

    /// <summary>
    /// Swipe-guide timer: a negative value turns it off, 0 starts counting, and reaching waitTime
    /// shows the guide and restarts from 0.
    /// </summary>
    public float currentTime = -1f;
    public float waitTime = 5f;

    // 反馈猜错单词
    protected Dictionary<string, int> missDict = new Dictionary<string, int>();

    public HangmanRecord hangmanRecord;
    /// <summary>
    /// Level ordinal read in OnSetup; hangman records are looked up by it.
    /// </summary>
    protected int currentTotalLevels;
    /// <summary>
    /// Read once at setup. The stats hooks below record only when this is true.
    /// </summary>
    protected bool isInLastUnlockedLevel;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void Deinitialize()
    {
        base.Deinitialize();

        // 反馈猜错单词
        ReportCurrentMiss();

        // Disposed and set to null so a later OnSetup or Deinitialize does not dispose it again.
        if (hintTipTrigger != null)
        {
            hintTipTrigger.Dispose();
            hintTipTrigger = null;
        }

        instance = null;
    }

    protected override void OnSetup()
    {
        base.OnSetup();

        // Miss counts cover one level; Deinitialize has already reported the previous ones.
        missDict.Clear();

        if (hintTipTrigger != null)
        {
            hintTipTrigger.Dispose();
            hintTipTrigger = null;
        }
        // Seeded with the base counts at setup; TryShowHintTip refreshes them before each check.
        hintTipTriggerContext = new ShowHintTipTriggerContext()
        {
            useHintCount = useHintCount,
            comboMiss = comboMiss,
            isDone = false
        };
        hintTipTrigger = new TriggerObject<ShowHintTipTriggerContext>();
        hintTipTrigger.AddConditions(new ShowHintTipTriggerCondition());
        hintTipTrigger.AddActions(new ShowHintTipTriggerAction());

        currentTotalLevels = LevelController.Instance.GetCurrentLevelOrdinal();
        isInLastUnlockedLevel = LevelController.Instance.IsInLastUnlockedLevel();

        // Hangman state applies only when a hangman view exists and the layout has one. Otherwise
        // hangmanRecord stays null and the hangman callbacks below do nothing.
        if (null != hangman && layout.HasHangman)
        {
            hangmanRecord = LevelController.Instance.GetHangmanRecord(currentTotalLevels);
            // A level with no stored record gets a new one tagged with its ordinal.
            if (hangmanRecord == null)
            {
                hangmanRecord = new HangmanRecord();
                hangmanRecord.levelOrdinal = currentTotalLevels;                
            }

            int remainingTryCount = hangmanRecord.remainingTryCount;
            // A negative stored count and new progress both restart at 2.
            if (remainingTryCount < 0 || isNewProgress)
                remainingTryCount = 2; // 默认可提供三次机会

            // With no answers left and at least one try, the hangman is restored with 5 instead of
            // the count. For example, stored 1 with 0 answers left gives OnRestore(520f, 5).
            if (remainingAnswers <= 0 && remainingTryCount >= 1)
            {
                hangman.OnRestore(520f, 5); // 剩余单词为0时，直接进阶为成功形态
            }
            else
            {
                hangman.OnRestore(520f, remainingTryCount);
            }

            // Copies the restored count from the hangman back into the record and stores it
            // through AddHangmanRecord.
            OnUpdateRemainingTryCount();
        }
        else
        {
            hangmanRecord = null;
        }
    }

    protected override void OnOperationBegan(AppEvent evt)
    {
        base.OnOperationBegan(evt);

        // A new swipe stops the swipe-guide timer; OnOperationEnded decides whether to restart it.
        ResetCurrentTime(-1f);

        GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
    }

    protected override void OnOperationEnded(AppEvent<string, int[]> evt)
    {
        base.OnOperationEnded(evt);

        ShowSwipeToFormAWord();
    }

    protected override void OnMatchAnswers(List<WordAnswer> answers)
    {
        base.OnMatchAnswers(answers);

        bool changed = false;
        // Each RevealWord call is told whether the word was missed this level. The call sits
        // before || changed so every answer is revealed even after one returns true, and the data
        // is saved once at the end.
        foreach (var answer in answers)
        {
            // 第一次就猜对的单词无需恢复提示机会
            changed = LevelController.Instance.WordDataFormat.RevealWord(answer.answerInfo.word, missDict.ContainsKey(answer.answerInfo.word)) || changed;
        }
        if (changed)
        {
            LevelController.Instance.SaveWordDataFormat();
        }
    }

    protected override void OnCheckOperation()
    {
        // Stats go to the ordinal read fresh from LevelController, and only for the last unlocked
        // level.
        if (isInLastUnlockedLevel)
        {
            LevelRecordController.Instance.AddCheckOperations(LevelController.Instance.GetCurrentLevelOrdinal(), 1, true);
        }
    }

    protected override void OnCorrect(Compliment.ComplimentType complimentType)
    {
        if (isInLastUnlockedLevel)
        {
            LevelRecordController.Instance.AddCompliments(LevelController.Instance.GetCurrentLevelOrdinal(), complimentType, true);
        }
    }

    protected override void OnMiss(string checkWord)
    {
        base.OnMiss(checkWord);

        if (isInLastUnlockedLevel)
        {
            LevelRecordController.Instance.AddMisses(LevelController.Instance.GetCurrentLevelOrdinal(), 1, true);
        }

        // A wrong word is charged to every hidden answer of the same length. For example, a wrong
        // 4-letter swipe with two hidden 4-letter answers raises both counts by one.
        var answers = wordAnswers.FindAll(x => !x.IsShown && x.answerInfo.word.Length == checkWord.Length);
        if (!answers.IsNullOrEmpty())
        {
            foreach (var answer in answers)
            {
                if (missDict.ContainsKey(answer.answerInfo.word))
                {
                    missDict[answer.answerInfo.word]++;
                }
                else
                {
                    missDict[answer.answerInfo.word] = 1;
                }

                // Each charged answer is also marked missed in the word data.
                LevelController.Instance.WordDataFormat.MissWord(answer.answerInfo.word);
            }
        }
    }

    protected override void OnHint(int costDiamonds)
    {
        base.OnHint(costDiamonds);

        if (isInLastUnlockedLevel)
        {
            LevelRecordController.Instance.AddHints(LevelController.Instance.GetCurrentLevelOrdinal(), 1, true);
        }

        // A hint may reveal words, so the swipe guide is decided again.
        ShowSwipeToFormAWord();
    }

    // 滑动提示
    public void ShowSwipeToFormAWord()
    {
        // On the first unlocked level with words left, the guide shows at once. When
        // IsUnlockedLevelBeforeTwo holds and words remain, the timer starts. Otherwise the timer
        // is turned off.
        if (LevelController.Instance.IsUnlockedLevelFirst() && !IsAllShown())
        {
            StartShowSwipeToFormAWord();
        }
        else
        {
            if (LevelController.Instance.IsUnlockedLevelBeforeTwo() && !IsAllShown()) 
            {
                ResetCurrentTime(0f);
            } 
            else 
            {
                ResetCurrentTime(-1f);
            }
        }
    }

    public void StartShowSwipeToFormAWord()
    {
        // The guide gets the first unrevealed word and the Pan lookup for the letter boxes that
        // spell it.
        var context = new SwipeToFormAWordContext()
        {
            word = GetGuideWord(),
            GetLetterBoxesWithWord = Pan.instance.GetLetterBoxesWithWord
        };
        GuideController.instance.Show(Guide.GuideType.SwipeToFormAWord, context);
    }

    public void ResetCurrentTime(float currentTime)
    {
        this.currentTime = currentTime;
    }

    private void Update()
    {
        if (currentTime < 0f)
        {
            return;
        }

        // Counts up by frame time until waitTime, then shows the guide and starts again. With
        // waitTime 5, the guide repeats about every 5 seconds until currentTime is set negative.
        if (currentTime < waitTime)
        {
            currentTime += UnityEngine.Time.deltaTime;
        }
        else 
        {
            currentTime = 0f;
            StartShowSwipeToFormAWord();

            // 打点
            string level = LevelController.Instance.GetCurrentLevelOrdinal().ToString();
            // Each timed showing is reported with the level ordinal as a string.
            PlatformUtils.ReportEvent("test", "swipe_tips", level);
        }
    }

    public void ShowShullfeButtonGuide()
    {
    }

    public void ShowHintTipButtonGuide()
    {
        // Shown only on level ordinal 3 while the done_hint_guide preference is false.
        if (LevelController.Instance.GetCurrentLevelOrdinal() == 3 && !CPlayerPrefs.GetBool("done_hint_guide", false))
        {
            BottomButtonGuideContext context = new BottomButtonGuideContext()
            {
                word = GetGuideWord(),
                GetLetterBoxesWithWord = Pan.instance.GetLetterBoxesWithWord,
                buttonType = Guide.BottomButtonGuideType.HintTipButton
            };
            GuideController.instance.Show(Guide.GuideType.BottomButton, context);
        }
    }

    public string GetGuideWord()
    {
        var wordAnswer = wordAnswers.Find(x => !x.IsShown);

        // Gives an empty string when every answer is shown.
        return wordAnswer == null ? string.Empty : wordAnswer.answerInfo.word;
    }

    protected override void TryShowHintTip()
    {
        // The shared context holds the counts from setup, so they are refreshed here before the
        // trigger checks them.
        hintTipTriggerContext.useHintCount = useHintCount;
        hintTipTriggerContext.comboMiss = comboMiss;

        hintTipTrigger.CheckForTrigger(hintTipTriggerContext);
    }

    protected override List<string> GetUnleashedExtraWords()
    {
        return LevelController.Instance.GetUnleashedExtraWords(GameState.currentChapter, GameState.currentLevel);
    }

    protected override void AddExtraWord(string extraWord)
    {
        LevelController.Instance.AddExtraWord(extraWord, GameState.currentChapter, GameState.currentLevel);
    }

    protected override string[] GetLevelProgress()
    {
        return LevelController.Instance.GetLevelProgress();
    }

    protected override void SaveLevelProgress()
    {
        var progress = new List<string>();
        wordAnswers.ForEach(answer => { progress.Add(answer.GetProgress()); });
        LevelController.Instance.SetLevelProgress(progress.ToArray(), true);
    }

    protected override void ClearLevelProgress()
    {
        LevelController.Instance.SetLevelProgress(null, true);
    }

    protected override bool canShowMakeIt()
    {
        // The make-it prompt is allowed after five misses in a row.
        return comboMiss >= 5;
    }

    protected override void OnUpdateRemainingTryCount()
    {
        // A null record means the hangman is off for this level; otherwise the live try count is
        // stored.
        if (hangmanRecord != null)
        {
            hangmanRecord.remainingTryCount = hangman.RemaingTryCount;
            LevelController.Instance.AddHangmanRecord(hangmanRecord, false);
        }
    }

    protected override void OnHangmanSuccess(bool isAllShown)
    {
        if (hangmanRecord != null)
        {
            // Success is recorded once per record. The animation plays only on the last unlocked
            // level, but everSuccess is set either way, so later calls skip this block.
            if (!hangmanRecord.everSuccess)
            {
                if (isInLastUnlockedLevel)
                {
                    hangman.ShowSuccessAnimation();
                }
                hangmanRecord.everSuccess = true;
                LevelController.Instance.AddHangmanRecord(hangmanRecord, false);
            }
        }
    }

    protected override void OnFinishGame()
    {
        // Levels whose id contains a t (any case) report each swiped word with its count as
        // key:value pairs, for example cat:2,act:1.
        if (LevelController.Instance.GetCurrentLevelInfo().id.ToLower().Contains("t"))
        {
            string tailwordPram = string.Empty;
            int count = 0;
            foreach (KeyValuePair<string, int> kvp in swipedWords)
            {
                count ++;
                string spelledParam = kvp.Key + ":" + kvp.Value;
                tailwordPram += spelledParam;
                // count runs from 1 to Count, so a comma follows every pair except the last.
                if (count < swipedWords.Count)
                {
                    tailwordPram += ",";
                }
            }
           
            PlatformUtils.ReportEvent("level_word", LevelController.Instance.GetCurrentLevelInfo().id, tailwordPram);
        }
        // Reporting happens before the base finishes the game.
        base.OnFinishGame();
       
    }

    /// <summary>
    /// Reports the answer still hidden with the most misses, or miss 0 and no answer when there is
    /// none; missDict keeps its counts, so each report gives the current state.
    /// </summary>
    private void ReportCurrentMiss()
    {
        string answer = null;
        int count = 0;
        foreach (KeyValuePair<string, int> kvp in missDict)
        {
            // Strict > keeps the earliest of tied counts in enumeration order. Answers already
            // shown are skipped even when their count is highest.
            if (kvp.Value > count && !wordAnswers.Exists(x => x.IsShown && x.answerInfo.word == kvp.Key))
            {
                answer = kvp.Key;
                count = kvp.Value;
            }
        }
        PlatformUtils.ReportCurrentMiss(count, answer, LevelController.Instance.GetCurrentLevelOrdinal());
    }

    private void OnApplicationQuit()
    {
        // 反馈猜错单词
        ReportCurrentMiss();
    }

    private void OnApplicationPause(bool pause)
    {
        // 反馈猜错单词
        if (pause)
        {
            // Reports only when pausing, not when resuming.
            ReportCurrentMiss();
        }
    }
}
