/*
 * Runs the timed, endless word mode: each turn shows a letter set built for one target answer, and
 * every matched word adds score and time to a countdown. Load resets the run state and builds one
 * combined level from the filtered answer lists, and Setup hands it to the pan and word region.
 * The run then moves by dispatched events: a match pauses the timer and scores, "addScore" shows
 * the gain, and "answerAnimCompleted" builds the next letters, adds the earned time and restarts
 * the timer. When time runs out the first time, a second-chance dialog appears; the next timeout,
 * or running out of answers, finishes the game and shows the result dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

using Activities.TimeLimited;

public class TimeLimitedLevelController : GameController<TimeLimitedLevelInfo, AnswerInfo>
{
    /// <summary>
    /// Set in Initialize and cleared in Deinitialize, so it is null outside that span.
    /// </summary>
    public static TimeLimitedLevelController Instance;

    /// <summary>
    /// Starting and maximum value given to timeProgress on load and on a timer reset.
    /// </summary>
    private const float defaultTime = 10;

    public AnimateText scoreText;
    public TimeProgress timeProgress;
    public GameObject timeGuidePanel;
    public RectTransform scoreTargetPoint;
    public PerfectItem perfectItem;
    /// <summary>
    /// Number of timeouts already used; 0 means the second-chance dialog has not been offered in
    /// this run.
    /// </summary>
    public int chanceNum;

    /// <summary>
    /// Counts timeProgress frame callbacks, not seconds, and is reported as the run time in the
    /// result dialog.
    /// </summary>
    private double costTime = 0;
    private int numCorrectWords;
    private int score;
    /// <summary>
    /// Score of the latest match, kept so the "addScore" handler can show the same amount after the
    /// answer animation.
    /// </summary>
    private int deltaScore;
    /// <summary>
    /// Streak of consecutive matches that included a full-length word; reset to 0 by any match
    /// without one.
    /// </summary>
    private int perfectCount;
    /// <summary>
    /// Time earned by the latest match, added to the timer only after its answer animation
    /// completes.
    /// </summary>
    private float willAddTime;

    public bool isSwipeToFormAWord;
    /// <summary>
    /// Answer the swipe guide points at; null means no guide is pending.
    /// </summary>
    private WordAnswer guideAnswer;

    private TimeLimitedLevelGenerator timeLimitedLevelGenerator;
    private TimeLimitedDisplayZoneLayout<AnswerInfo> displayZoneLayout;

    private TimeLimitedLevelInfo generatedLevlInfo;
    /// <summary>
    /// Primary answers, reused by the generator each turn to choose the next target and letters.
    /// </summary>
    Dictionary<string, AnswerInfo> filteredAnswerInfos;
    /// <summary>
    /// Answers left in the run; set on load and on all-ready, lowered on each match, and the run
    /// finishes once it reaches 0.
    /// </summary>
    private int numOfAnswers;

    /// <summary>
    /// Answer the current letters were built for, written by NextTurn and by the generator in
    /// OnAnswerAnimCompleted; hints and pass use it.
    /// </summary>
    private string targetAnswer;

    /// <summary>
    /// True only while the countdown should be running, so closing a dialog during an answer
    /// animation does not restart the timer.
    /// </summary>
    bool isRunning = false;
    /// <summary>
    /// Field default only, so just the first NextTurn of this controller instance uses the fixed
    /// opening word.
    /// </summary>
    bool isGuide = true;

    protected override void Initialize()
    {
        Instance = this;
        base.Initialize();
        timeLimitedLevelGenerator = new TimeLimitedLevelGenerator();

        // Frame callbacks drive costTime and time callbacks drive the timeout check.
        timeProgress.OnFrameChanged += OnFrameChanged;
        timeProgress.OnTimeChanged += OnTimeChanged;

        Reg.EventDispatcher.AddEventListener<AppEvent>("timeLimitedStart", OnLevelStart);
        Reg.EventDispatcher.AddEventListener<AppEvent>("operationBegan", OnOperationBegan);
        Reg.EventDispatcher.AddEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("showHint", OnShowHint);
        Reg.EventDispatcher.AddEventListener<AppListEvent<WordAnswer>>("answerAnimCompleted", OnAnswerAnimCompleted);
        Reg.EventDispatcher.AddEventListener<AppListEvent<LetterCell>>("addScore", OnAddScores);
        Reg.EventDispatcher.AddEventListener<AppEvent>("timeLimitedResetTimer", OnTimerReset);
        GuideController.instance.Initialize();
        TimeLimitedPan.instance.Initialize();
        TimeLimitedWordRegion.instance.Initialize();
    }

    protected override void Deinitialize()
    {
        timeProgress.OnFrameChanged -= OnFrameChanged;
        timeProgress.OnTimeChanged -= OnTimeChanged;

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("timeLimitedStart", OnLevelStart);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("operationBegan", OnOperationBegan);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("showHint", OnShowHint);
        Reg.EventDispatcher.RemoveEventListener<AppListEvent<WordAnswer>>("answerAnimCompleted", OnAnswerAnimCompleted);
        Reg.EventDispatcher.RemoveEventListener<AppListEvent<LetterCell>>("addScore", OnAddScores);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("timeLimitedResetTimer", OnTimerReset);
        GuideController.instance.Deinitialize();
        TimeLimitedPan.instance.Deinitialize();
        TimeLimitedWordRegion.instance.Deinitialize();

        // Stopping the timer here keeps its callbacks from reaching this controller after
        // teardown.
        timeProgress.Stop();
        isRunning = false;
        base.Deinitialize();

        // OnHintSucceed checks displayZoneLayout for null because of this reset.
        displayZoneLayout = null;
        timeLimitedLevelGenerator = null;
        Instance = null;
    }

    protected override void OnStart()
    {
        base.OnStart();
        PlatformUtils.ReportEvent("time_mode", "open", string.Empty);
        AppHintRewardAd.TimeRewardAd.LoadAd();
        AppHintRewardAd.ReviveAd.LoadAd();
    }

    public override void Load()
    {
        // Order matters: WillLoad clears the run state before DidLoad builds the new level.
        WillLoad();
        DidLoad();
    }

    protected override void WillLoad()
    {
        base.WillLoad();
        // Giving chanceNum back its 0 makes the second chance available again in each new run.
        chanceNum = 0;
        numCorrectWords = 0;
        costTime = 0;
        score = 0;
        deltaScore = 0;
        perfectCount = 0;
        willAddTime = 0;
        perfectItem.Hide();
        scoreText.Init(score);
        SetGuidePanelActive(true);
        isRunning = false;
        timeProgress.Init(defaultTime, defaultTime);
    }

    protected override IEnumerator DoAsyncAction()
    {
        yield return OthersLevelController.Instance.LoadLevels();
    }

    #region Event Handler

    /// <summary>
    /// Dialogs pause the countdown so time is not lost while one is open.
    /// </summary>
    private void OnDialogOpened(AppEvent evt)
    {
        if (gameCompleted)
        {
            return;
        }
        if (null != timeProgress)
        {
            timeProgress.Pause();
        }
    }

    private void OnDialogsCleared(AppEvent evt)
    {
        if (gameCompleted)
        {
            return;
        }
        // Resumes only if a turn was running, so a turn paused for its answer animation stays
        // paused.
        if (isRunning && null != timeProgress)
        {
            timeProgress.Resume();
        }
    }

    /// <summary>
    /// Has no effect beyond the completion check.
    /// </summary>
    private void OnLevelStart(AppEvent evt)
    {
        if (gameCompleted)
        {
            return;
        }
    }

    /// <summary>
    /// Gives a fresh full timer after the second-chance dialog and shows the swipe guide again for
    /// the current target.
    /// </summary>
    private void OnTimerReset(AppEvent evt)
    {
        gameCompleted = false;
        if (null != timeProgress)
        {
            timeProgress.Init(defaultTime, defaultTime);
        }
        ForceToShowSwipeToFormAWord(targetAnswer);
    }

    private void OnOperationBegan(AppEvent evt)
    {
        GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
    }

    /// <summary>
    /// Shows the pending guide again each time the player lifts a swipe without having formed the
    /// guide word.
    /// </summary>
    protected void OnOperationEnded(AppEvent<string, int[]> evt)
    {
        DisplaySwipeToFormAWordGuide();
    }

    /// <summary>
    /// Decides whether the swipe guide is used this turn, from a saved flag that defaults to true.
    /// </summary>
    private void UpdateSwipeToFormAWordGuide()
    {
        guideAnswer = null;
        isSwipeToFormAWord = CPlayerPrefs.GetBool("tl_swipe_word", true);
        if (isSwipeToFormAWord)
        {
            // Clears the flag before checking the conditions, so the guide is considered only once
            // per saved profile even if the conditions fail.
            CPlayerPrefs.SetBool("tl_swipe_word", false);
            isSwipeToFormAWord = OthersLevelController.Instance.CheckSwipeToFormAWordGuideConditions();
        }
        else
        {
            // Marks the guide done so the guide controller treats it as finished.
            GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
        }
    }

    /// <summary>
    /// Consumes isSwipeToFormAWord, so the guide is shown at most once per flag check; with no
    /// answer it clears any pending guide.
    /// </summary>
    public void ShowSwipeToFormAWord(string answer)
    {
        if (isSwipeToFormAWord && !string.IsNullOrEmpty(answer))
        {
            isSwipeToFormAWord = false;
            ForceToShowSwipeToFormAWord(answer);
        }
        else
        {
            guideAnswer = null;
        }
    }

    /// <summary>
    /// Skips the flag, for use after a timer reset; an empty answer leaves guideAnswer unchanged.
    /// </summary>
    void ForceToShowSwipeToFormAWord(string answer)
    {
        if (!string.IsNullOrEmpty(answer))
        {
            guideAnswer = TimeLimitedWordRegion.instance.FindWordAnswer(answer);
            DisplaySwipeToFormAWordGuide();
        }
    }

    public void DisplaySwipeToFormAWordGuide()
    {
        // Nothing to show if there is no guide answer or that answer is already revealed.
        if (guideAnswer == null || guideAnswer.IsShown)
        {
            return;
        }
        SwipeToFormAWordContext context = new SwipeToFormAWordContext
        {
            word = guideAnswer.answerInfo.word,
            GetLetterBoxesWithWord = TimeLimitedPan.instance.GetLetterBoxesWithWord
        };
        GuideController.instance.Show(Guide.GuideType.SwipeToFormAWord, context);
    }

    /// <summary>
    /// Pauses the timer and scores the match; the time bonus and the next letters wait for the
    /// answer animation.
    /// </summary>
    protected override void OnAnswerMatched(AppListEvent<WordAnswer> evt)
    {
        base.OnAnswerMatched(evt);

        List<WordAnswer> wordAnswers = evt.data;
        int numMatches = wordAnswers.Count;
        if (numMatches <= 0)
        {
            return;
        }

        // Hides the guide panel after the first match.
        SetGuidePanelActive(false);
        numCorrectWords += numMatches;
        numOfAnswers -= numMatches;
        isRunning = false;
        timeProgress.Pause();
        deltaScore = 0;
        willAddTime = 0f;
        bool isPerfect = false;
        foreach (var item in wordAnswers)
        {
            deltaScore += TimeLimitedLetter.CalculateScore(item.answerInfo.word);
            // A word is perfect when it uses every letter of the level; for example, with
            // NumLetters = 5 only five-letter words count.
            if (item.answerInfo.word.Length == gameLevelInfo.NumLetters)
            {
                isPerfect = true;
                willAddTime += TimeLimitedLetter.CalculateSeconds(item.answerInfo.word, true);
            }
            else
            {
                willAddTime += TimeLimitedLetter.CalculateSeconds(item.answerInfo.word, false);
            }
        }

        if (isPerfect)
        {
            perfectCount++;
            // A match that includes a perfect word scores double: words worth 5 and 3 with one
            // perfect give (5 + 3) * 2 = 16.
            deltaScore *= 2;
            // make phone vibrate, need to add vibrate permission in andoridmanifest to work
            Handheld.Vibrate();
        }
        else
        {
            perfectCount = 0;
        }

        score += deltaScore;
        // The animation leads to the "addScore" and "answerAnimCompleted" events handled below.
        displayZoneLayout.PlayAnswersAnimation(wordAnswers, gameLevelInfo.letters,
            TimeLimitedPan.instance.GetSelectedLetterBoxes());
    }

    /// <summary>
    /// Shows the gain only if this match scored, and shows the streak only while one is active.
    /// </summary>
    void OnAddScores(AppListEvent<LetterCell> evt)
    {
        if (deltaScore > 0)
        {
            PlayAddScoresAnimation(evt.data);
        }
        if(perfectCount >0)
        {
            perfectItem.Show(perfectCount);
        }
    }

    /// <summary>
    /// Pops up the match gain and animates the score text to the new running total.
    /// </summary>
    void PlayAddScoresAnimation(List<LetterCell> cells)
    {
        NumberAnim.instance.Show(deltaScore);
        scoreText.SetAmount(score, true);
    }

    /// <summary>
    /// Only the first matched word is passed to the generator as the last solved word.
    /// </summary>
    private void OnAnswerAnimCompleted(AppListEvent<WordAnswer> evt)
    {
        List<WordAnswer> wordAnswers = evt.data;
        WordAnswer wordAnswer = wordAnswers[0];
        // update answerInfos and restart the game
        var arrangedLetters = timeLimitedLevelGenerator.Next(filteredAnswerInfos, out targetAnswer,
            wordAnswer.answerInfo.word, gameLevelInfo.letters);
        // Ends the run when no answers remain or the generator cannot build letters for another
        // target.
        if (numOfAnswers <= 0 || arrangedLetters == null)
        {
            TimeLimitedWordRegion.instance.FinishGame();
            return;
        }

        StringBuilder sb = new StringBuilder();
        foreach (var item in arrangedLetters)
        {
            sb.Append(item);
        }
        generatedLevlInfo.letters = sb.ToString();
        TimeLimitedPan.instance.SetInfo(gameLevelInfo, true);

        // Checks the guide flag again for the new letter set.
        UpdateSwipeToFormAWordGuide();

        // Adds the earned time before resuming, so the bonus counts toward the next turn.
        timeProgress.AppendTime(willAddTime);
        isRunning = true;
        timeProgress.Play();
    }

    /// <summary>
    /// The hint targets the current answer and charges hintCostDiamonds.
    /// </summary>
    private void OnShowHint(AppEvent<int> evt)
    {
        SetGuidePanelActive(false);
        TimeLimitedWordRegion.instance.ShowHintByAnswer(targetAnswer, hintCostDiamonds);
    }

    protected override void OnHintSucceed(AppEvent<int, WordAnswer> evt)
    {
        base.OnHintSucceed(evt);

        if (displayZoneLayout != null)
        {
            displayZoneLayout.PlayHintAnimation(evt.second);
        }
    }

    /// <summary>
    /// Runs once per timeProgress frame callback, so costTime counts frames.
    /// </summary>
    private void OnFrameChanged()
    {
        costTime++;
    }

    /// <summary>
    /// Time at or below 0 first spends the single second chance, then finishes the game on the next
    /// timeout.
    /// </summary>
    private void OnTimeChanged(float time)
    {
        if (time <= 0)
        {
            SoundHelper.CountDown(0);
            if (chanceNum == 0)
            {
                isRunning = false;
                if (null != timeProgress)
                {
                    timeProgress.Pause();
                }
                // Cancels any swipe in progress before the dialog takes over.
                Reg.EventDispatcher.DispatchEvent("requestCancelOperation");
                // Raising chanceNum to 1 means the next timeout goes to the else branch.
                chanceNum++;

                // Show Second Chance Dialog
                MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SecondChanceDialog, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, null);
            }
            else
            {
                TimeLimitedWordRegion.instance.FinishGame();
            }
        }
    }

    #endregion Event Handler

    /// <summary>
    /// Changes the panel only when its state differs, and tolerates an unassigned panel.
    /// </summary>
    private void SetGuidePanelActive(bool isActive)
    {
        if (null != timeGuidePanel && isActive != timeGuidePanel.activeSelf)
        {
            timeGuidePanel.SetActive(isActive);
        }
    }

    public override void OnCoinsClicked()
    {
        base.OnCoinsClicked();
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.TIME_LIMITED);
    }

    public void OnSwapClicked()
    {

    }

    /// <summary>
    /// A pass costs 20 coins and skips to a new target; with fewer coins the shop opens instead.
    /// </summary>
    public void OnPassClicked()
    {
        int coins = CurrencyController.GetBalance();
        if (coins >= 20)
        {
            // Without a target there is nothing to skip, so no coins are taken.
            if (string.IsNullOrEmpty(targetAnswer))
            {
                SoundHelper.PlaySound("Error");

                ReportHelper.Pass("error");
                return;
            }
            SoundHelper.PlaySound("Hint");

            CurrencyController.ChangeBalanceBy(-20, true);
            ReportHelper.BalanceChange("time_pass", -20);

            ReportHelper.Pass("ok");

            // Builds a new turn and a new display layout without touching score or timer.
            Refresh();
        }
        else
        {
            ReportHelper.Pass("no");
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.TIMI_LIMITED_PASS);
        }
    }

    /// <summary>
    /// Supplies the generated endless level as this mode's level info.
    /// </summary>
    protected override TimeLimitedLevelInfo GetLevelInfo()
    {
        return generatedLevlInfo;
    }

    protected override void ShowPreferDialog()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PreferDialog, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, PreferDialogParam.TIME_LIMITED);
    }

    /// <summary>
    /// Merges both filtered answer sets into one endless level, then chooses the first target.
    /// </summary>
    protected override void DidLoad()
    {
        timeLimitedLevelGenerator.Reset();
        // Only these primary answers are kept for the generator; the others are just added to the
        // level's answer list.
        filteredAnswerInfos = OthersLevelController.Instance.FilterAnswers(null);
        var filteredOthersAnswerInfos = OthersLevelController.Instance.FilterOthersAnswers(null);
        generatedLevlInfo = new TimeLimitedLevelInfo();
        generatedLevlInfo.isEndless = true;
        foreach (var item in filteredAnswerInfos)
        {
            generatedLevlInfo.AddAnswerInfo(item.Value);
        }
        foreach (var item in filteredOthersAnswerInfos)
        {
            generatedLevlInfo.AddAnswerInfo(item.Value);
        }
        // The answer count includes both sets.
        numOfAnswers = generatedLevlInfo.NumAnswers;
        NextTurn();
        base.DidLoad();
    }

    /// <summary>
    /// Picks the next target and writes its arranged letters into the level as one string.
    /// </summary>
    void NextTurn()
    {
        List<char> arrangedLetters = null;
        if (isGuide)
        {
            isGuide = false;
            // The opening turn uses a fixed four-letter word so the guide has a known answer.
            targetAnswer = "PLAY".ToUpper();
            arrangedLetters = new List<char>(targetAnswer);
        }
        else
        {
            arrangedLetters = timeLimitedLevelGenerator.Next(filteredAnswerInfos, out targetAnswer);
        }
        StringBuilder sb = new StringBuilder();
        foreach (var item in arrangedLetters)
        {
            sb.Append(item);
        }
        generatedLevlInfo.letters = sb.ToString();
    }

    void Refresh()
    {
        NextTurn();
        // A new layout is needed because the letters changed outside the normal answer flow.
        displayZoneLayout = new TimeLimitedDisplayZoneLayout<AnswerInfo>(gameLevelInfo);
        TimeLimitedPan.instance.SetInfo(gameLevelInfo, true);
        UpdateSwipeToFormAWordGuide();
        TimeLimitedWordRegion.instance.SetLayout(displayZoneLayout);
    }

    protected override void Setup()
    {
        base.Setup();

        displayZoneLayout = new TimeLimitedDisplayZoneLayout<AnswerInfo>(gameLevelInfo);
        // Passes false here and true for later turns.
        TimeLimitedPan.instance.SetInfo(gameLevelInfo, false);
        UpdateSwipeToFormAWordGuide();
        TimeLimitedWordRegion.instance.SetLayout(displayZoneLayout);
    }

    protected override void OnAllReady(AppEvent evt)
    {
        base.OnAllReady(evt);

        // Recounts answers from the level once every part is ready, replacing the count set in
        // DidLoad.
        numOfAnswers = gameLevelInfo.answerInfos.Count;
        ShowSwipeToFormAWord(targetAnswer);
    }

    /// <summary>
    /// Stops the timer before completion so no timeout can fire during the result flow.
    /// </summary>
    protected override void OnGameCompletionBefore()
    {
        timeProgress.Stop();
        isRunning = false;
        base.OnGameCompletionBefore();
    }

    protected override void OnGameCompletionAfter()
    {
        base.OnGameCompletionAfter();
    }

    protected override void OnGameDidFinish(AppEvent evt)
    {
        base.OnGameDidFinish(evt);

        ShowClearDialog();
    }

    protected override void OnClearDialogClosed(AppEvent evt)
    {
        base.OnClearDialogClosed(evt);
    }

    /// <summary>
    /// Builds the result dialog data, updates the saved records and uses Load as the dialog
    /// callback to start a new run.
    /// </summary>
    public void ShowClearDialog()
    {
        var param = new TimeLimitedRewardDialogParam
        {
            from = "time_mode",
            score = score,
            time = costTime,
            wordNum = numCorrectWords,
            callback = Load,
        };
        // The default of -100 marks that no best score is saved yet.
        param.bestScore = CPlayerPrefs.GetInt("best_score", -100);
        // With no saved score, a score of 0 or less is not a record and saves 0; a positive score
        // becomes the first record.
        if (param.bestScore < 0)
        {
            if (param.score <= 0)
            {
                param.isNewRecord = false;
                param.bestScore = 0;
            }
            else
            {
                param.isNewRecord = true;
                param.bestScore = param.score;
            }
        }
        else if (param.bestScore < param.score)
        {
            param.isNewRecord = true;
            param.bestScore = param.score;
        }
        else
        {
            param.isNewRecord = false;
        }
        // Saved on every result, so a best of 120 against a score of 100 stays 120, while a score
        // of 150 saves 150.
        CPlayerPrefs.SetInt("best_score", param.bestScore);

        int oldBestCorrectWords = CPlayerPrefs.GetInt("best_correct_words", 0);
        if (oldBestCorrectWords < numCorrectWords)
        {
            CPlayerPrefs.SetInt("best_correct_words", numCorrectWords);
        }

        // The longest run is kept, like the most words.
        int oldBestCostTime = CPlayerPrefs.GetInt("best_cost_time", 0);
        // Compares the saved integer with the double frame count; the store truncates the count to
        // an integer.
        if (oldBestCostTime < costTime)
        {
            CPlayerPrefs.SetInt("best_cost_time", (int)costTime);
        }

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, param);
    }

    /// <summary>
    /// This mode shows no rating prompt or ad after a win.
    /// </summary>
    protected override void ShowRatingOrWinnigAd()
    {
        return;
    }
}
