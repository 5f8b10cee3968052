/*
 * Runs a round-based puzzle mode. Load starts a game, and the "roundWillFinish" and
 * "roundFinished" events from the shared event dispatcher, each carrying whether the round was
 * answered right, drive scoring, heart loss and the choice of the next level. From the second
 * round on, a frame-timer countdown drains the progress bar, and running out of time dispatches
 * the same two events with a false result. When the hearts run out, or in try mode after ten
 * correct rounds, control passes to a game-over animation and result dialogs whose callbacks
 * reload, continue or leave for the main scene. A one-time hand guide sits on top and is driven by
 * pointer-down and piece-result events.
 */
using UnityEngine;
using UnityEngine.UI;
using static Dialog;
using DG.Tweening;

public class LenovoModeController : BaseController{
    /// <summary>
    /// Set in Initialize and cleared in Deinitialize, so it is null outside that span.
    /// </summary>
    public static LenovoModeController Instance;
    [SerializeField]
    private PieceOperatingZone operatingZone;
    //core ui
    [SerializeField]
    protected Text scoreText;
    [SerializeField]
    protected Text scoreLabelText;
    [SerializeField]
    protected Text bestScoreText;
    [SerializeField]
    protected Text bestScoreLabelText;
    [SerializeField]
    protected Text tryModeScoreText;
    [SerializeField]
    protected Image maskImage;
    [SerializeField]
    protected Text gameOverText;
    [SerializeField]
    protected Image[] hearts;
    [SerializeField]
    protected GameObject loseHeartPrefab;

    //core logic
    [SerializeField]
    protected FrameTimer frameTimer;
    [SerializeField]
    protected Slider progressBar;
    [SerializeField]
    protected Image heartInProgressBar;
    [SerializeField]
    protected GameObject challengeTargetMask;
    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Text message;

    [SerializeField]
    private Image correctMark;
    [SerializeField]
    private Image errorMark;
    [SerializeField]
    private Image guideHand;
    [SerializeField]
    private Image guideHand2;
    [SerializeField]
    private RectTransform guideTarget;

    // defines
    protected int totalRounds = 3;

    // interior fields
    private LenovoLevelLoader levelLoader;
    /// <summary>
    /// The level being played; ContinueLoad keeps it so a revived game replays the same level.
    /// </summary>
    private LenovoLevelConfig levelInfo;

    /// <summary>
    /// Grows by 10 per correct round; in try mode it is shown out of 100, which ten correct rounds
    /// reach.
    /// </summary>
    protected int score;
    /// <summary>
    /// Only countdown ticks that do not end the round are added, so the untimed first round and
    /// paused time are not counted.
    /// </summary>
    protected float totalTime;
    protected int correctCount;
    /// <summary>
    /// Hearts left; starts at totalRounds, loses one per wrong answer or timeout, and the game ends
    /// at 0.
    /// </summary>
    protected int remainingRounds;
    /// <summary>
    /// One-based round counter, raised after every finished round; values above 1 enable the
    /// countdown and pick its length.
    /// </summary>
    private int roundLevel = 1;
    /// <summary>
    /// Full length of the current countdown, used as the denominator for the progress bar.
    /// </summary>
    private float duration;

    /// <summary>
    /// Seconds left in the current countdown; StopCountingDown sets it to 0, which also keeps
    /// OnDialogsCleared from resuming the timer.
    /// </summary>
    private float countDownTime;

    private Sequence gameOverTweener;

    /// <summary>
    /// Only assigned in try mode; it selects the try-mode result text and the restart dialog's exit
    /// path.
    /// </summary>
    private bool isSuccessTry;

    /// <summary>
    /// Record whether each guide was shown during this controller's lifetime; guide 2 depends on
    /// guide 1.
    /// </summary>
    private bool isGuide1Shown;
    private bool isGuide2Shown;

    private Sequence guideSeq;
    private Sequence guideSeq2;

    #region life cycle
    /// <summary>
    /// Every listener added here is removed one-for-one in Deinitialize, so a new listener must be
    /// added to both.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        Instance = this;
        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("lenovopieceres", OnPieceFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        //guide
        Reg.EventDispatcher.AddEventListener<AppEvent>("lenovopointdown", OnPointDown);

        Reg.EventDispatcher.AddEventListener<AppEvent<DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<DialogType>>("dialogsCleared", OnDialogsCleared);
        frameTimer.onTimeUpdated += OnTimeUpdated;

        levelLoader = new LenovoLevelLoader();
        levelLoader.LoadLevels();
    }

    protected override void Deinitialize() {
        SoundHelper.ChangeBackgroundMusic("MainBG");
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("lenovopieceres", OnPieceFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<DialogType>>("dialogsCleared", OnDialogsCleared);

        //guide
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("lenovopointdown", OnPointDown);

        frameTimer.onTimeUpdated -= OnTimeUpdated;
        // Killing the game-over sequence stops its OnComplete from opening a dialog after
        // teardown.
        gameOverTweener?.Kill();
        gameOverTweener = null;

        // The guide sequences loop for several seconds and would otherwise keep driving the hand
        // images after teardown.
        StopGuide();
        StopGuide2();

        base.Deinitialize();
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();
        PlatformUtils.ReportEvent("lenovo_mode", "open", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_imagine_show");
    }

    public void Load()
    {
        // just for executing prepare func in an order
        WillLoad();
        DidLoad();
    }

    /// <summary>
    /// Revives after a game over by restoring hearts and the round counter while keeping score,
    /// correctCount and totalTime. Because roundLevel returns to 1, the revived round is untimed
    /// and later rounds restart from the longest countdown.
    /// </summary>
    public void ContinueLoad() {
        // Stops the timer and any running game-over animation so its completion cannot open a
        // second dialog.
        frameTimer.Stop();
        gameOverTweener?.Kill();
        gameOverTweener = null;
        remainingRounds = totalRounds;
        roundLevel = 1;
        UpdateHearts();
        maskImage.gameObject.SetActive(false);
        RefreshLevel(false);
    }

    protected override void WillLoad()
    {
        frameTimer.Stop();
        gameOverTweener?.Kill();
        gameOverTweener = null;
        // vars prepare
        score = 0;
        // Try mode shows only a "score/100" counter, while normal mode shows the score and the
        // stored best.
        if (Reg.isInTryMode)
        {
            scoreText.gameObject.SetActive(false);
            bestScoreText.gameObject.SetActive(false);
            scoreLabelText.gameObject.SetActive(false);
            bestScoreLabelText.gameObject.SetActive(false);
            tryModeScoreText.gameObject.SetActive(true);
            tryModeScoreText.text = string.Format("{0}/100",score);
        }
        else
        {
            scoreText.gameObject.SetActive(true);
            bestScoreText.gameObject.SetActive(true);
            scoreLabelText.gameObject.SetActive(true);
            bestScoreLabelText.gameObject.SetActive(true);
            tryModeScoreText.gameObject.SetActive(false);
            scoreText.text = string.Format("{0}", score);
            // When no best is stored, the current score, which is 0 here, is shown.
            bestScoreText.text = string.Format("{0}", CPlayerPrefs.GetInt("best_score", score));
        }
        totalTime = 0f;
        correctCount = 0;
        remainingRounds = totalRounds;
        roundLevel = 1;
        // ui state
        UpdateHearts();
        maskImage.gameObject.SetActive(false);
    }

    protected override void DidLoad()
    {
        // Unlike ContinueLoad, a fresh load always fetches a new level.
        levelInfo = levelLoader.GetNextLevel();
        progressBar.value = 1f;
        heartInProgressBar.SetAlpha(1f);
        UpdateLevel();
        // ShowGuide writes this preference itself, so the guide appears only while it is unset.
        if (!CPlayerPrefs.GetBool("done_lenovo_guide"))
        {
            ShowGuide();
        }
        // Both reward ads are preloaded here so they are ready when the continue or result dialogs
        // need them.
        AppHintRewardAd.NewModeReviveAd.LoadAd();
        AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    private void RefreshLevel(bool isRefreshLevelInfo = true) {
        progressBar.value = 1f;
        heartInProgressBar.SetAlpha(1f);
        // The condition reduces to "a refresh was requested or no level exists yet", so
        // ContinueLoad passing false replays the current level.
        if (!isRefreshLevelInfo && levelInfo == null || isRefreshLevelInfo) {
            levelInfo = levelLoader.GetNextLevel();
        }
        UpdateLevel();
    }

    private void UpdateLevel() {
        operatingZone.UpdateLevel(levelInfo);
        // The challenge-target animation only plays on the first round in try mode and is hidden
        // otherwise.
        if (roundLevel > 1)
        {
            challengeTargetMask.SetActive(false);
        }
        else
        {
            if (Reg.isInTryMode)
            {
                challengeTargetMask.SetActive(true);
                ChallengeTargetAnim anim = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                anim.Play(0);
            }
            else
            {
                challengeTargetMask.SetActive(false);
            }
        }
        // The first round of a game, or of a revived game, has no time limit.
        if (roundLevel > 1)
        {
            StartCountingDown();
        }
    }
    #endregion life cycle

    #region core logic
    /// <summary>
    /// Fires before roundFinished, so the score and hearts are updated before the next-level
    /// decision. A correct answer adds 10 points and counts toward correctCount. A wrong answer or
    /// timeout costs a heart, dims the progress-bar heart and spawns the lose-heart effect on it.
    /// </summary>
    protected virtual void OnRoundWillFinish(AppEvent<bool> evt) {
        frameTimer.Stop();
        ShowMark(evt.data);
        if (evt.data) {
            int deltaScore = 10;

            score += deltaScore;
            if (Reg.isInTryMode)
            {
                tryModeScoreText.text = string.Format("{0}/100",score);
            }
            else
            {
                scoreText.text = string.Format("{0}", score);
            }
            correctCount++;

            NumberAnim.instance.Show(deltaScore);
        } else {
            remainingRounds--;

            heartInProgressBar.SetAlpha(0.4f);
            Instantiate(loseHeartPrefab, heartInProgressBar.transform);
            UpdateHearts();
        }
    }

    /// <summary>
    /// roundLevel is raised first so that the next level's countdown uses the new round number. In
    /// try mode the tenth correct round, at score 100, opens the result dialog directly without the
    /// game-over animation. In normal mode correct answers always go on, and the game ends only
    /// when no hearts remain.
    /// </summary>
    protected virtual void OnRoundFinished(AppEvent<bool> evt) {
        if (Reg.isInTryMode)
        {
            roundLevel ++;
            if (evt.data)
            {
                if (correctCount < 10)
                {
                    RefreshLevel();
                }
                else
                {
                    isSuccessTry = true;
                    ShowGameOverDialog();
                }
            }
            else
            {
                if (remainingRounds > 0) {
                    RefreshLevel();
                } else {
                    isSuccessTry = false;
                    FinishGame();
                }
            }
        }
        else
        {
            roundLevel++;
            if (evt.data) {
                RefreshLevel();
            } else {
                if (remainingRounds > 0) {
                    RefreshLevel();
                } else {
                    FinishGame();
                }
            }
        }
    }

    /// <summary>
    /// Hearts below remainingRounds are opaque and the rest are dimmed; with 3 hearts and one miss,
    /// hearts 0 and 1 stay full and heart 2 is dimmed.
    /// </summary>
    private void UpdateHearts() {
        for (int i = 0; i < hearts.Length; ++i) {
            if (i < remainingRounds) {
                hearts[i].SetAlpha(1f);
            } else {
                hearts[i].SetAlpha(0.4f);
            }
        }
    }

    private void FinishGame() {
        ShowGameOver();
    }

    public void OnHomeClicked() {
        SoundHelper.Button();

        // The pause dialog gets an empty callback, so closing it does nothing further here.
        var dialogParam = new SnakePauseDialogParam("lenovo_mode")
        {
            isInTryMode = Reg.isInTryMode,
            callback = () => { }
        };
        MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);

        UserBehaviorUtil.TrackUserBehavior("cl_imagine_mode", "pause", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_pause");
    }

    public void OnPauseClicked() {
        MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.PromptQuitGame, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING);
    }

    #region frame timer methods

    /// <summary>
    /// Any dialog pauses the countdown.
    /// </summary>
    private void OnDialogOpened(AppEvent<DialogType> evt) {
        if (null != frameTimer) {
            frameTimer.Pause();
        }
    }

    /// <summary>
    /// Resumes only while countdown time remains, so a timed-out or untimed round stays stopped.
    /// </summary>
    private void OnDialogsCleared(AppEvent<DialogType> evt) {
        if (countDownTime > 0 && null != frameTimer) {
            frameTimer.Resume();
        }
    }

    /// <summary>
    /// The round number picks the base time from the table. For example, roundLevel 2 gives 6.5 + 5
    /// = 11.5 seconds, roundLevel 12 gives 4.8 + 5 = 9.8, and round 150 and later give 2 + 5 = 7.
    /// </summary>
    private void StartCountingDown()
    {
        // 根据round的等级，进行难度的调整
        if (roundLevel < 5)
        {
            countDownTime = 6.5f;
        }
        else if(roundLevel < 10)
        {
            countDownTime = 5.8f;
        }
        else if(roundLevel < 15)
        {
            countDownTime = 4.8f;
        }
        else if(roundLevel < 20)
        {
            countDownTime = 4f;
        }
        else if(roundLevel < 30)
        {
            countDownTime = 3.2f;
        }
        else if(roundLevel < 50)
        {
            countDownTime = 2.9f;
        }
        else if(roundLevel < 80)
        {
            countDownTime = 2.7f;
        }
        else if(roundLevel < 100)
        {
            countDownTime = 2.5f;
        }
        else if(roundLevel < 150)
        {
            countDownTime = 2.3f;
        }
        else
        {
            countDownTime = 2f;
        }
        countDownTime += 5f;//多加5秒，宽松限制时间
        duration = countDownTime;
        frameTimer.Play();
    }

    /// <summary>
    /// A timeout is handled as a wrong answer by dispatching both round events in order, so heart
    /// loss and the game-over check go through the usual handlers.
    /// </summary>
    private void StopCountingDown() {
        countDownTime = 0;
        frameTimer.Stop();
        progressBar.value = 0f;
        Reg.EventDispatcher.DispatchEventWith("roundWillFinish", false);
        Reg.EventDispatcher.DispatchEventWith("roundFinished", false);
    }

    /// <summary>
    /// The bar shows the fraction of time left, clamped to 0..1; with duration 11.5 and 5.75
    /// seconds left, it reads 0.5.
    /// </summary>
    private void OnTimeUpdated(float deltaTime, float frameTime) {
        countDownTime -= deltaTime;
        if (countDownTime <= 0f) {
            StopCountingDown();
        } else {
            totalTime += deltaTime;
            progressBar.value = Mathf.Max(0, Mathf.Min(1f, countDownTime / duration));
        }
    }

    #endregion frame timer methods

    #endregion core logic

    #region game over
    /// <summary>
    /// Starting from scale (0,0,1) makes the text flat and unseen. It pops to 1.13, then 0.9, then
    /// 1 over 0.67 seconds while the mask fades to 0.4 from time 0, and after a 0.2-second hold the
    /// dialog opens at about 0.87 seconds. The sequence is stored so that loads and teardown can
    /// kill it.
    /// </summary>
    private void ShowGameOver() {
        gameOverText.transform.localScale = Vector3.forward;
        maskImage.SetAlpha(0f);
        maskImage.gameObject.SetActive(true);
        gameOverTweener = DOTween.Sequence();
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 1.13f, 0.27f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 0.9f, 0.15f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one, 0.25f));
        gameOverTweener.Insert(0f, maskImage.DOFade(0.4f, 0.25f));
        gameOverTweener.AppendInterval(0.2f);
        gameOverTweener.OnComplete(() => ShowGameOverDialog());
        gameOverTweener.Play();
    }

    public void ShowGameOverDialog() {
        maskImage.gameObject.SetActive(false);
        if (Reg.isInTryMode)
        {
            var dialogParam = new SnakeFinishDialogParam("lenovo_mode")
            {
                isInTryMode = Reg.isInTryMode,
                isTrySucceed = this.isSuccessTry,
                score = this.score,
                bonusDiamonds = CalculateDiamondsBonus(),
                callback = () => { 
                this.Load();
            }
            };
            MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        }
        else
        {
            // The preference defaults to false, so the continue dialog is offered unless
            // "is_emoji_show_continue" is stored as true.
            bool isShowContinueDialog = !CPlayerPrefs.GetBool("is_emoji_show_continue", false);
            if (isShowContinueDialog)
            {
                ShowContinueDialog();
            }
            else
            {
                ShowRestartDialog();
            }
        }
    }

    public void ShowContinueDialog()
    {
        var dialogParam = new ModeContinueDialogParam
        {
            from = "lenovo_mode",
            score = score,
            time = totalTime,
            wordNum = correctCount,
            isTryMode = Reg.isInTryMode,
            isTrySuccess = isSuccessTry,
        };
        // The callback is set after construction because it captures dialogParam itself and reads
        // isContinue when it is invoked.
        dialogParam.callback = () => Continue(dialogParam);
        SetBestScore(dialogParam);
        PlatformUtils.ReportEvent("lenovo_mode", "continue", string.Format("{0}",correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.ModeContinueDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// Declining the continue offer falls through to the normal result dialog.
    /// </summary>
    private void Continue(ModeContinueDialogParam dialogParam)
    {
        if (dialogParam.isContinue)
        {
            this.ContinueLoad();
        }
        else
        {
            ShowRestartDialog();
        }
    }

    /// <summary>
    /// The callback sends a successful try-mode run back to the main scene; every other case starts
    /// a new game through Load.
    /// </summary>
    public void ShowRestartDialog() {
        var dialogParam = new TimeLimitedRewardDialogParam {
            from = "lenovo_mode",
            score = score,
            time = totalTime,
            wordNum = correctCount,
            isTryMode = Reg.isInTryMode,
            isTrySuccess = isSuccessTry,
            callback = () => {
                if (Reg.isInTryMode && isSuccessTry)
                {
                    SceneHelper.GotoMainScene(true);
                }
                else
                {
                    this.Load();
                }
            }
        };
        SetBestScore(dialogParam);
        PlatformUtils.ReportEvent("lenovo_mode", "finish", string.Format("{0}",correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// The missing-value default of -100 means the first finished game counts as a record even with
    /// score 0: 0 &gt; -100, so 0 is stored and isNewRecord is set.
    /// </summary>
    private void SetBestScore(TimeLimitedRewardDialogParam dialogParam)
    {
        dialogParam.bestScore = CPlayerPrefs.GetInt("best_score", -100);
        if (score > dialogParam.bestScore)
        {
            CPlayerPrefs.SetInt("best_score", score);
            dialogParam.bestScore = score;
            dialogParam.isNewRecord = true;
        }
    }

    #endregion game over

    #region diamonds mechanism
    /* 根据游戏返回结果，不同的游戏可能会返回不同的Bonus */
    private int CalculateDiamondsBonus() {
        return 60;
    }
    #endregion

    #region administrator

    /// <summary>
    /// Escape opens the pause dialog only when no other dialog is showing.
    /// </summary>
    public override void OnEscape() {
	    if (!MonoSingleton<DialogController>.Instance.IsDialogShowing()) {
            var dialogParam = new SnakePauseDialogParam("lenovo_mode")
            {
                isInTryMode = Reg.isInTryMode,
                callback = () => { }
            };
            MonoSingleton<DialogController>.Instance.ShowDialog(DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        }
    }
    #endregion administrator
    #region mark
    /// <summary>
    /// The correct or error mark is a hidden template that is cloned under the same parent and left
    /// unchanged. Each clone fades in over 0.1 seconds, holds for 1 second, fades out over 0.1
    /// seconds and is destroyed, so overlapping answers each get their own mark.
    /// </summary>
    private void ShowMark(bool isCorrect)
    {
        var markImage = Instantiate(isCorrect ? correctMark : errorMark, (isCorrect ? correctMark : errorMark).transform.parent);
        markImage.gameObject.SetActive(true);
        markImage.SetAlpha(0f);
        markImage.DOFade(1f, 0.1f).OnComplete(()=>
        {
            markImage.DOFade(0f, 0.1f).SetDelay(1f).OnComplete(()=>
            {
                Destroy(markImage.gameObject);
            });
        });
        if (isCorrect)
        {
            SoundHelper.Correct(1);
            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_yes");
        }
        else
        {
            SoundHelper.Error();
            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_no");
        }
    }
    #endregion
    #region guide

    /// <summary>
    /// Any press cancels both hand guides at once.
    /// </summary>
    private void OnPointDown(AppEvent evt)
    {
        StopGuide();
        StopGuide2();
    }
    /// <summary>
    /// The second guide only appears in a session where the first was shown, only after a correct
    /// piece result, and at most once.
    /// </summary>
    private void OnPieceFinish(AppEvent<bool> evt)
    {
        if (!isGuide1Shown)
        {
            return;
        }
        if (evt.data)
        {
            if (!isGuide2Shown)
            {
                ShowGuide2();
            }
        }
    }

    /// <summary>
    /// The hand moves to the target over 2 seconds and pauses 0.5 seconds, repeating 5 times (about
    /// 12.5 seconds), and is hidden when the loops complete. The preference is set immediately, so
    /// later loads skip the guide even if it is cut short.
    /// </summary>
    private void ShowGuide()
    {
        guideHand.gameObject.SetActive(true);
        guideSeq = DOTween.Sequence();
        guideSeq.Append(guideHand.transform.DOMove(guideTarget.position,2f));
        guideSeq.AppendInterval(0.5f);
        guideSeq.OnComplete(()=>{
            guideHand.gameObject.SetActive(false);
        });
        guideSeq.SetLoops(5);
        CPlayerPrefs.SetBool("done_lenovo_guide",true);
        isGuide1Shown = true;
    }
    private void ShowGuide2()
    {
        guideHand2.gameObject.SetActive(true);
        guideSeq2 = DOTween.Sequence();
        guideSeq2.Append(guideHand2.transform.DOMove(guideTarget.position,2f));
        guideSeq2.AppendInterval(0.5f);
        guideSeq2.OnComplete(()=>{
            guideHand2.gameObject.SetActive(false);
        });
        guideSeq2.SetLoops(5);
        CPlayerPrefs.SetBool("done_lenovo_guide",true);
        isGuide2Shown = true;
    }
    /// <summary>
    /// Does nothing when no guide is running, so teardown and the pointer handler can call it at
    /// any time.
    /// </summary>
    private void StopGuide()
    {
        if(guideSeq != null && guideHand != null)
        {
            guideHand.gameObject.SetActive(false);
            guideSeq.Kill();
            guideSeq = null;
        }
    }
    private void StopGuide2()
    {
        if(guideSeq2 != null && guideHand2 != null)
        {
            guideHand2.gameObject.SetActive(false);
            guideSeq2.Kill();
            guideSeq2 = null;
        }
    }
    #endregion
}
