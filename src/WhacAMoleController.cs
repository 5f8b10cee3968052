/*
 * Runs a mole-whacking challenge round by round: Initialize subscribes to dispatcher events and
 * the frame timer, Deinitialize removes the same handlers, and Load or ContinueLoad reset state
 * before RefreshLevel hands a level to the operating zone. When the zone reports a round ending,
 * OnRoundWillFinish adds 10 points or removes a heart, and OnRoundFinished raises roundLevel and
 * either starts another level or ends the game. From the second round on, a countdown driven by
 * the frame timer drains the progress bar and hides the items when it reaches zero. Game over
 * plays a short tween, then opens a finish, continue or restart dialog depending on try mode and a
 * stored flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WhacAMoleController : BaseController
{
    public static WhacAMoleController Instance;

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

    [SerializeField]
    protected MoleOperatingZone operatingZone;

    [SerializeField]
    protected FrameTimer frameTimer;

    [SerializeField]
    protected Slider progressBar;

    [SerializeField]
    protected Image heartInProgressBar;

    [SerializeField]
    protected Text guideText;

    [SerializeField]
    protected GameObject challengeTargetMask;

    protected MiscLevelInfo levelInfo;

    protected int score;

    protected float totalTime;

    protected int correctCount;

    /// <summary>
    /// Number of hearts per game; remainingRounds is reset to it by WillLoad and ContinueLoad.
    /// </summary>
    protected int totalRounds = 3;

    /// <summary>
    /// Hearts left; each failed round lowers it by one, and the game ends when a failure leaves it
    /// at zero.
    /// </summary>
    protected int remainingRounds;

    /// <summary>
    /// Counts rounds from 1; values above 1 enable the countdown and shorten its limit in
    /// StartCountingDown.
    /// </summary>
    private int roundLevel = 1;

    /// <summary>
    /// Full length of the current countdown, kept so OnTimeUpdated can turn the remaining time into
    /// a 0–1 progress fraction.
    /// </summary>
    private float duration;

    /// <summary>
    /// Remaining countdown seconds; zero means no countdown is running, which OnDialogsCleared
    /// checks before resuming the timer.
    /// </summary>
    private float countDownTime;

    private Sequence gameOverTweener;

    /// <summary>
    /// Whether the try-mode goal was reached; passed to the finish, continue and restart dialogs.
    /// </summary>
    private bool isSuccessTry;

    protected override void Initialize()
    {
        Instance = this;

        base.Initialize();

        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");

        // Every listener added here has a matching removal in Deinitialize; adding one without the
        // other leaves handlers on a destroyed controller.
        Reg.EventDispatcher.AddEventListener<AppEvent>("gameIsReady", OnAllReady);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        frameTimer.onTimeUpdated += OnTimeUpdated;

        operatingZone.Initialize();
    }

    protected override void Deinitialize()
    {
        SoundHelper.ChangeBackgroundMusic("MainBG");

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("gameIsReady", OnAllReady);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        frameTimer.onTimeUpdated -= OnTimeUpdated;

        operatingZone.Deinitialize();

        // Killing without completing stops the game-over animation from firing its OnComplete, so
        // no dialog opens after teardown.
        gameOverTweener.Kill(false);

        gameOverTweener = null;

        base.Deinitialize();
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();

        PlatformUtils.ReportEvent("mole_mode", "open", string.Empty);

        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_mole_show");
    }

    /// <summary>
    /// Full restart: WillLoad resets score and hearts, then DidLoad fetches a fresh level and
    /// preloads the two reward ads.
    /// </summary>
    public void Load()
    {
        WillLoad();

        DidLoad();
    }

    /// <summary>
    /// Revive path: hearts and roundLevel are reset but score, totalTime and correctCount are kept,
    /// and RefreshLevel(false) reuses the current level when one is already loaded.
    /// </summary>
    public void ContinueLoad()
    {
        frameTimer.Stop();

        gameOverTweener.Kill(false);

        gameOverTweener = null;

        remainingRounds = totalRounds;

        roundLevel = 1;

        guideText.gameObject.SetActive(false);

        UpdateHearts();

        maskImage.gameObject.SetActive(false);

        RefreshLevel(false);
    }

    /// <summary>
    /// Loads the mole level set into the shared level controller, which RefreshLevel then draws
    /// levels from through GetNextLevel.
    /// </summary>
    protected override IEnumerator DoAsyncAction()
    {
        yield return MonoSingleton<MiscLevelController>.Instance.LoadLevels(new MoleLevelData());
    }

    protected override void WillLoad()
    {
        frameTimer.Stop();

        gameOverTweener.Kill(false);

        gameOverTweener = null;

        score = 0;

        if (Reg.isInTryMode)
        {
            scoreText.gameObject.SetActive(false);

            bestScoreText.gameObject.SetActive(false);

            scoreLabelText.gameObject.SetActive(false);
            bestScoreLabelText.gameObject.SetActive(false);

            tryModeScoreText.gameObject.SetActive(true);

            tryModeScoreText.text = string.Format("{0}/100", score);
        }
        else
        {
            scoreText.gameObject.SetActive(true);

            bestScoreText.gameObject.SetActive(true);

            scoreLabelText.gameObject.SetActive(true);
            bestScoreLabelText.gameObject.SetActive(true);

            tryModeScoreText.gameObject.SetActive(false);

            scoreText.text = string.Format("{0}", score);

            // With no stored best score the current score, 0 at this point, is shown.
            bestScoreText.text = string.Format("{0}", CPlayerPrefs.GetInt("best_score", score));
        }

        totalTime = 0;

        correctCount = 0;

        remainingRounds = totalRounds;

        roundLevel = 1;

        guideText.gameObject.SetActive(true);

        UpdateHearts();

        maskImage.gameObject.SetActive(false);
    }

    protected override void DidLoad()
    {
        RefreshLevel(true);

        AppHintRewardAd.NewModeReviveAd.LoadAd();

        AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    private void RefreshLevel(bool isRefreshLevelInfo)
    {
        progressBar.value = 1;

        heartInProgressBar.SetAlpha(1);

        // Equivalent to isRefreshLevelInfo || levelInfo == null: a new level is taken when asked
        // for, or when none exists yet.
        if ((!isRefreshLevelInfo && levelInfo == null) || isRefreshLevelInfo)
        {
            levelInfo = MonoSingleton<MiscLevelController>.Instance.GetNextLevel();
        }

        // The flag is true from the second round on, the same rounds that get a countdown.
        operatingZone.SetData(levelInfo, roundLevel > 1);

        if (roundLevel > 1)
        {
            guideText.gameObject.SetActive(false);

            challengeTargetMask.SetActive(false);
        }
        else
        {
            guideText.gameObject.SetActive(true);

            if (Reg.isInTryMode)
            {
                challengeTargetMask.SetActive(true);
                var target = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                target.Play(0);
            }
            else
            {
                challengeTargetMask.SetActive(false);
            }
        }
    }

    protected virtual void OnAllReady(AppEvent evt)
    {
        operatingZone.ShowItems();

        // The guide is shown on each ready event until the stored flag becomes true.
        if (!CPlayerPrefs.GetBool("done_mole_guide", false))
        {
            operatingZone.ShowGuide();
        }

        // StartCountingDown is only called here, so the first round of a game or revive has no
        // time limit.
        if (roundLevel > 1)
        {
            StartCountingDown();
        }
    }

    protected virtual void OnRoundWillFinish(AppEvent<bool> evt)
    {
        // Stopping first keeps the countdown from draining or hiding items while the round result
        // is handled.
        frameTimer.Stop();

        if (evt.data)
        {
            // Fixed 10 points per correct round, so in try mode 10 correct rounds reach the 100
            // shown in the score label.
            int eachCoins = 10;

            score += eachCoins;

            if (Reg.isInTryMode)
            {
                tryModeScoreText.text = string.Format("{0}/100", score);
            }
            else
            {
                scoreText.text = string.Format("{0}", score);
            }

            ++correctCount;

            NumberAnim.instance.Show(eachCoins);
        }
        else
        {
            // The round indicator dims and a lose-heart effect is spawned under it, then the heart
            // row is redrawn.
            --remainingRounds;

            heartInProgressBar.SetAlpha(0.4f);

            Instantiate(loseHeartPrefab, heartInProgressBar.transform);

            UpdateHearts();
        }
    }

    /// <summary>
    /// roundLevel is raised before RefreshLevel in both modes, so the next level is set up for the
    /// new round. In try mode the tenth correct round ends the game at once with success, skipping
    /// the game-over animation; a failure with no hearts left ends it as a failed try. Outside try
    /// mode successes always continue, and only running out of hearts ends the game: with 3 hearts,
    /// the third failure leaves remainingRounds at 0 and calls FinishGame.
    /// </summary>
    protected virtual void OnRoundFinished(AppEvent<bool> evt)
    {
        if (Reg.isInTryMode)
        {
            ++roundLevel;

            if (evt.data)
            {
                if (correctCount < 10)
                {
                    RefreshLevel(true);
                }
                else
                {
                    isSuccessTry = true;
                    ShowGameOverDialog();
                }
            }
            else
            {
                if (remainingRounds > 0)
                {
                    RefreshLevel(true);
                }
                else
                {
                    isSuccessTry = false;
                    FinishGame();
                }
            }
        }
        else
        {
            ++roundLevel;

            if (evt.data)
            {
                RefreshLevel(true);
            }
            else
            {
                if (remainingRounds > 0)
                {
                    RefreshLevel(true);
                }
                else
                {
                    FinishGame();
                }
            }
        }
    }

    /// <summary>
    /// Dims hearts beyond the remaining count: with 3 images and remainingRounds 2, indices 0 and 1
    /// stay opaque and index 2 drops to 0.4 alpha.
    /// </summary>
    private void UpdateHearts()
    {
        for (int i = 0; i < hearts.Length; ++i)
        {
            if (i < remainingRounds)
            {
                hearts[i].SetAlpha(1);
            }
            else
            {
                hearts[i].SetAlpha(0.4f);
            }
        }
    }

    private void FinishGame()
    {
        ShowGameOver();
    }

    public void OnHomeClicked()
    {
        SoundHelper.Button();

        // Items stay paused until the pause dialog invokes its callback, which resumes them.
        operatingZone.pauseItems();

        SnakePauseDialogParam dialogParam = new SnakePauseDialogParam("mole");
        dialogParam.isInTryMode = Reg.isInTryMode;
        dialogParam.callback = delegate
        {
            operatingZone.resumeItems();
        };

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);

        UserBehaviorUtil.TrackUserBehavior("cl_mole_mode", "pause", false);

        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_pause");
    }

    public void OnPauseClicked()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuitGame, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, null);
    }

    /// <summary>
    /// Any dialog opening pauses the countdown, whatever its type.
    /// </summary>
    private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
    {
        if (null != frameTimer)
        {
            frameTimer.Pause();
        }
    }

    private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
    {
        // Resumes only while countdown time remains; StopCountingDown zeroes it, so an expired
        // countdown is not restarted when dialogs close.
        if (countDownTime > 0 && null != frameTimer)
        {
            frameTimer.Resume();
        }
    }

    /// <summary>
    /// The limit shrinks as rounds advance: roundLevel 7 falls under 10 and gets 5.8 seconds, 40
    /// gets 2.9, and 150 or more gets 2 seconds.
    /// </summary>
    private void StartCountingDown()
    {
        if (roundLevel < 5)
        {
            countDownTime = 6.5f;
        }
        else if (roundLevel < 10)
        {
            countDownTime = 5.8f;
        }
        else if (roundLevel < 15)
        {
            countDownTime = 4.8f;
        }
        else if (roundLevel < 20)
        {
            countDownTime = 4f;
        }
        else if (roundLevel < 30)
        {
            countDownTime = 3.2f;
        }
        else if (roundLevel < 50)
        {
            countDownTime = 2.9f;
        }
        else if (roundLevel < 80)
        {
            countDownTime = 2.7f;
        }
        else if (roundLevel < 100)
        {
            countDownTime = 2.5f;
        }
        else if (roundLevel < 150)
        {
            countDownTime = 2.3f;
        }
        else
        {
            countDownTime = 2f;
        }

        duration = countDownTime;

        frameTimer.Play();
    }

    private void StopCountingDown()
    {
        // Zeroing the time also stops OnDialogsCleared from resuming the timer later.
        countDownTime = 0;

        frameTimer.Stop();

        progressBar.value = 0;

        operatingZone.HideItems();
    }

    /// <summary>
    /// Example: with duration 6.5, after 3.25 seconds countDownTime is 3.25 and the bar reads 0.5;
    /// the clamp keeps it within 0 to 1. totalTime grows only while time remains.
    /// </summary>
    private void OnTimeUpdated(float deltaTime, float frameTime)
    {
        countDownTime -= deltaTime;

        if (countDownTime <= 0)
        {
            StopCountingDown();
        }
        else
        {
            totalTime += deltaTime;

            progressBar.value = Mathf.Max(0, Mathf.Min(1, countDownTime / duration));
        }
    }

    private void ShowGameOver()
    {
        // Vector3.forward has zero x and y scale, so the text starts invisible and pops to 1.13,
        // 0.9 and then 1 over 0.67 seconds.
        gameOverText.transform.localScale = Vector3.forward;

        maskImage.SetAlpha(0);

        maskImage.gameObject.SetActive(true);

        gameOverTweener = DOTween.Sequence();
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 1.13f, 0.27f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 0.9f, 0.15f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one, 0.25f));

        // Inserted at time 0, the mask fade runs alongside the scale steps rather than after them;
        // with the 0.2 second pause the dialog opens about 0.87 seconds in.
        gameOverTweener.Insert(0, maskImage.DOFade(0.4f, 0.25f));

        gameOverTweener.AppendInterval(0.2f);

        gameOverTweener.OnComplete(() =>
        {
            ShowGameOverDialog();
        });

        gameOverTweener.Play();
    }

    /// <summary>
    /// Try mode goes straight to the finish dialog, whose callback restarts with Load; otherwise
    /// the continue dialog is offered while the stored flag is false, and the restart dialog after
    /// that.
    /// </summary>
    public void ShowGameOverDialog()
    {
        maskImage.gameObject.SetActive(false);

        if (Reg.isInTryMode)
        {
            SnakeFinishDialogParam dialogParam = new SnakeFinishDialogParam("mole");

            dialogParam.isInTryMode = Reg.isInTryMode;

            dialogParam.isTrySucceed = isSuccessTry;

            dialogParam.score = score;

            dialogParam.bonusDiamonds = CalculateDiamondsBonus();

            dialogParam.callback = delegate
            {
                Load();
            };

            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        }
        else
        {
            bool firstPlay = !CPlayerPrefs.GetBool("is_mole_show_continue", false);

            if (firstPlay)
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
        ModeContinueDialogParam dialogParam = new ModeContinueDialogParam();

        dialogParam.from = "mole_mode";

        dialogParam.score = score;

        dialogParam.time = totalTime;

        dialogParam.wordNum = correctCount;

        dialogParam.isTryMode = Reg.isInTryMode;

        dialogParam.isTrySuccess = isSuccessTry;

        dialogParam.callback = delegate
        {
            Continue(dialogParam);
        };

        // SetBestScore takes a TimeLimitedRewardDialogParam, so ModeContinueDialogParam has to
        // derive from it for this call to compile.
        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("mole_mode", "continue", string.Format("{0}", correctCount));

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// The dialog's choice decides: continuing revives with ContinueLoad and keeps the score,
    /// declining moves on to the restart dialog.
    /// </summary>
    private void Continue(ModeContinueDialogParam dialogParam)
    {
        if (dialogParam.isContinue)
        {
            ContinueLoad();
        }
        else
        {
            ShowRestartDialog();
        }
    }

    public void ShowRestartDialog()
    {
        TimeLimitedRewardDialogParam dialogParam = new TimeLimitedRewardDialogParam();

        dialogParam.from = "mole_mode";

        dialogParam.score = score;

        dialogParam.time = totalTime;

        dialogParam.wordNum = correctCount;

        dialogParam.isTryMode = Reg.isInTryMode;

        dialogParam.isTrySuccess = isSuccessTry;

        // A successful try returns to the main scene; any other outcome starts over from zero with
        // Load.
        dialogParam.callback = delegate
        {
            if (Reg.isInTryMode && isSuccessTry)
            {
                SceneHelper.GotoMainScene(true);
            }
            else
            {
                Load();
            }
        };

        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("mole_mode", "finish", string.Format("{0}", correctCount));

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// With no stored value the default of -100 is below any score, so the first finished game sets
    /// a record. Example: stored 80, score 90 saves 90 and marks a new record; a tie at 80 does
    /// not.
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

    /// <summary>
    /// Returns a fixed 60 whatever the score or outcome.
    /// </summary>
    private int CalculateDiamondsBonus()
    {
        return 60;
    }

    /// <summary>
    /// Opens the same pause dialog as the home button, but only when no dialog is already showing,
    /// and without the button sound or tracking.
    /// </summary>
    public override void OnEscape()
    {
        if (!MonoSingleton<DialogController>.Instance.IsDialogShowing())
        {
            SnakePauseDialogParam dialogParam = new SnakePauseDialogParam("mole");
            dialogParam.isInTryMode = Reg.isInTryMode;
            dialogParam.callback = delegate
            {
                operatingZone.resumeItems();
            };

            operatingZone.pauseItems();

            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        }
    }
}
