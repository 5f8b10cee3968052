/*
 * Runs a timed picture-to-word mode in rounds, with hearts as lives. Initialize subscribes to the
 * round and dialog events and to the frame timer. Load runs WillLoad, which resets the score,
 * hearts and UI, and then DidLoad, which fetches a level. roundWillFinish scores a correct answer
 * or costs a heart, and roundFinished moves roundLevel on and either loads the next level or ends
 * the game. From the second round on, the frame timer counts down a limit that shrinks as
 * roundLevel grows, and calls operatingZone.SetTimeOut when it runs out. At game over a tween
 * plays and then a finish, continue or restart dialog is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pic2WordController : BaseController
{
	/// <summary>
	/// Set in Initialize and cleared in Deinitialize.
	/// </summary>
	public static Pic2WordController Instance;

	[SerializeField]
	private Pic2WordOperatingZone operatingZone;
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
	protected FrameTimer frameTimer;
	[SerializeField]
	protected Slider progressBar;
	[SerializeField]
	protected Image heartInProgressBar;
    [SerializeField]
    protected Text guideText;
    [SerializeField]
    protected GameObject challengeTargetMask;

    private PicLevelDataLoader levelLoader;
    private PicLevelDataLoader.PicLevelConfig levelInfo;

    protected int score;
    /// <summary>
    /// Number of hearts per game. remainingRounds counts them down.
    /// </summary>
    protected int totalRounds = 3;
    protected float totalTime;
    protected int correctCount;
    protected int remainingRounds;

    /// <summary>
    /// Length of the current countdown, used as the denominator of the progress bar.
    /// </summary>
    private float duration;
    /// <summary>
    /// Round number, starting at 1 and raised on every roundFinished. Round 1 has no timer.
    /// </summary>
    private int roundLevel = 1;
    /// <summary>
    /// Seconds left in the round. A value above zero means a countdown is active, which decides
    /// whether OnDialogsCleared resumes the timer.
    /// </summary>
    private float countDownTime;
    private Sequence gameOverTweener;
    /// <summary>
    /// Assigned only in the try-mode branch of OnRoundFinished.
    /// </summary>
    private bool isSuccessTry;

    protected override void Initialize()
    {
        base.Initialize();

		Instance = this;
		SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");
		// Each listener added here must be removed in Deinitialize, with the same name and
		// handler.
		Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
		Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
		Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
		Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
		frameTimer.onTimeUpdated += OnTimeUpdated;

        levelLoader = new PicLevelDataLoader();
        levelLoader.LoadLevels();
    }

    protected override void Deinitialize()
    {
		SoundHelper.ChangeBackgroundMusic("MainBG");
		Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
		Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
		Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
		Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
		frameTimer.onTimeUpdated -= OnTimeUpdated;

		gameOverTweener.Kill();
		gameOverTweener = null;

        base.Deinitialize();

		Instance = null;
    }

	protected override void Start()
	{
		base.Start();

        PlatformUtils.ReportEvent("emoji_mode", "open", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_line_show");
	}

	public void Load()
	{
		WillLoad();
		DidLoad();
	}

    /// <summary>
    /// Keeps the score, totalTime and correctCount, refills the hearts and restarts at round 1. It
    /// reuses the current level unless none is loaded.
    /// </summary>
    public void ContinueLoad()
    {
        frameTimer.Stop();
        gameOverTweener.Kill();
        gameOverTweener = null;

        remainingRounds = totalRounds;

        roundLevel = 1;
        guideText.gameObject.SetActive(false);

        UpdateHearts();
        maskImage.gameObject.SetActive(false);

        RefreshLevel(false);
    }

	protected override void WillLoad()
	{
        frameTimer.Stop();
		gameOverTweener.Kill();
		gameOverTweener = null;

		score = 0;

        if (Reg.isInTryMode)
        {
            scoreText.gameObject.SetActive(false);
            bestScoreText.gameObject.SetActive(false);
            scoreLabelText.gameObject.SetActive(false);
            bestScoreLabelText.gameObject.SetActive(false);

            tryModeScoreText.gameObject.SetActive(true);
            // Try mode aims at 100 points, which is ten correct answers at 10 points each.
            tryModeScoreText.text = string.Format("{0}/{1}", score, 100);
        }
        else 
        {
            scoreText.gameObject.SetActive(true);
            bestScoreText.gameObject.SetActive(true);
            scoreLabelText.gameObject.SetActive(true);
            bestScoreLabelText.gameObject.SetActive(true);

            tryModeScoreText.gameObject.SetActive(false);
            scoreText.text = string.Format("{0}", score);
            // Shows the current score, 0, when no best score is stored yet.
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
        levelInfo = levelLoader.GetNextLevel();
        RefreshLevel();

		// The guide keeps showing on every load until the flag is set.
		if (!CPlayerPrefs.GetBool("done_pic2word_guide", false))
		{
			operatingZone.ShowGuide();
		}

		AppHintRewardAd.NewModeReviveAd.LoadAd();
		AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    private void RefreshLevel(bool isRefreshLevelInfo = true)
    {
        progressBar.value = 1;
        heartInProgressBar.SetAlpha(1);

        // Because && binds before ||, this fetches a level when asked to, or when not asked but no
        // level is loaded yet.
        if (!isRefreshLevelInfo && levelInfo == null || isRefreshLevelInfo )
        {
            levelInfo = levelLoader.GetNextLevel();
        }
        operatingZone.SetData(levelInfo);

		// Round 1 shows the guide and has no timer. In try mode it also plays the target
		// animation.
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
                var trueContent = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                trueContent.Play(0);
            }
            else 
            {
                challengeTargetMask.SetActive(false);
            }
		}

		if (roundLevel > 1)
		{
			StartCountingDown();
		}
    }

    protected virtual void OnRoundWillFinish(AppEvent<bool> evt)
    {
		frameTimer.Stop();

		// data is true for a correct answer, worth 10 points. A wrong answer costs one heart, dims
		// the progress-bar heart to 0.4 and spawns the lose-heart effect.
		if (evt.data)
		{
			int wordScore = 10;
			score += wordScore;

            if (Reg.isInTryMode)
            {
                tryModeScoreText.text = string.Format("{0}/{1}", score, 100); 
            }
            else
            {
                scoreText.text = string.Format("{0}", score);
            }

            correctCount++;
			NumberAnim.instance.Show(wordScore);
		}
		else
		{
			--remainingRounds;
			heartInProgressBar.SetAlpha(0.4f);
			Instantiate(loseHeartPrefab, heartInProgressBar.transform);
			UpdateHearts();
		}
    }

    protected virtual void OnRoundFinished(AppEvent<bool> evt)
    {
        // In try mode, the 10th correct answer (score 100) opens the dialog at once, without the
        // game-over tween. Running out of hearts goes through FinishGame and the tween.
        if (Reg.isInTryMode)
        {
			roundLevel++;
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
                if (remainingRounds > 0)
                {
                    RefreshLevel();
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
			roundLevel++;
			// In normal mode a correct answer always goes on to the next level. Only running out
			// of hearts ends the game.
			if (evt.data)
			{
                RefreshLevel();
			}
			else
			{
				if (remainingRounds > 0)
				{
					RefreshLevel();
				}
				else
				{
					FinishGame();
				}
			}
		}
    }

	private void UpdateHearts()
	{
		// With remainingRounds at 2 and three hearts, the first two are shown at full alpha and
		// the third at 0.4.
		for (int i = 0; i < hearts.Length; i++)
		{
			if (i < remainingRounds)
			{
                hearts[i].SetAlpha(1f);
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

		var param = new SnakePauseDialogParam("emoji");
		param.isInTryMode = Reg.isInTryMode;
		param.callback = () =>
		{
		};
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, param);

		UserBehaviorUtil.TrackUserBehavior("cl_line_mode", "pause");
		FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_pause");
	}

	public void OnPauseClicked()
	{
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuitGame, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING);
	}

	private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
	{
		// Any dialog pauses the countdown.
		if (null != frameTimer)
		{
			frameTimer.Pause();
		}
	}

	private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
	{
        // Resumes only while a countdown is active, so the timer stays stopped in round 1 and
        // after a timeout.
        if (countDownTime > 0 && null != frameTimer)
		{
			frameTimer.Resume();
		}
	}

	private void StartCountingDown()
	{
        // The limit depends on roundLevel: rounds 2 to 4 get 6.5 s, round 12 gets 4.8 s, and round
        // 150 and above get 2.0 s.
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
            countDownTime = 4.0f;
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
            countDownTime = 2.0f;
        }

		duration = countDownTime; 

		frameTimer.Play();
	}

	private void StopCountingDown()
	{
        // Setting this to zero keeps OnDialogsCleared from resuming a timer that has finished.
        countDownTime = 0;
		frameTimer.Stop();
		progressBar.value = 0;
		operatingZone.SetTimeOut();
	}

	private void OnTimeUpdated(float deltaTime, float frameTime)
	{
        // totalTime grows only while a countdown is running, so round 1 is not counted. With
        // duration 6.5 and 3.25 s left, the bar reads 0.5.
        countDownTime -= deltaTime;
		if (countDownTime <= 0f)
		{
			StopCountingDown();
		}
		else
		{
            totalTime += deltaTime;
			progressBar.value = Mathf.Max(0, Mathf.Min(1, (countDownTime / duration)));
		}
	}

	private void ShowGameOver()
	{
		// Vector3.forward has zero x and y scale, so the text starts invisible. It grows to 1.13,
		// shrinks to 0.9 and settles at 1 over 0.67 s, while the mask fades to 0.4 in the first
		// 0.25 s. After a 0.2 s pause the dialog opens.
		gameOverText.transform.localScale = Vector3.forward;
		maskImage.SetAlpha(0);
		maskImage.gameObject.SetActive(true);

		gameOverTweener = DOTween.Sequence();
		gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 1.13f, 0.27f));
		gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 0.9f, 0.15f));
		gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one, 0.25f));
		gameOverTweener.Insert(0, maskImage.DOFade(0.4f, 0.25f));
		gameOverTweener.AppendInterval(0.2f);
		gameOverTweener.OnComplete(() =>
		{
			ShowGameOverDialog();
		});
		gameOverTweener.Play();
	}

	public void ShowGameOverDialog()
	{
		maskImage.gameObject.SetActive(false);


		// Try mode shows the finish dialog, whose callback starts a new game. Normal mode shows
		// the continue dialog unless is_emoji_show_continue is set.
		if (Reg.isInTryMode)
		{
			var param = new SnakeFinishDialogParam("emoji");
			param.isInTryMode = Reg.isInTryMode;
			param.isTrySucceed = isSuccessTry;
			param.score = score;
			param.bonusDiamonds = CalculateDiamondsBonus();
			param.callback = () =>
			{
				Load();
            };
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, param);
		}
		else
		{
			var useContinueDialog = !CPlayerPrefs.GetBool("is_emoji_show_continue", false);
			if (useContinueDialog) 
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
		var param = new ModeContinueDialogParam();
		param.from = "emoji_mode";
		param.score = score;
		param.time = totalTime;
		param.wordNum = correctCount;
		param.isTryMode = Reg.isInTryMode;
		param.isTrySuccess = isSuccessTry;

        {
            // Continue reads isContinue from the same param object when the dialog calls back.
            param.callback = () =>
            {
                Continue(param);
            };
            SetBestScore(param);
            PlatformUtils.ReportEvent("emoji_mode", "continue", string.Format("{0}", correctCount));
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog, DialogShow.REPLACE_CURRENT, param);
        }
	}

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
        var param = new TimeLimitedRewardDialogParam();
        param.from = "emoji_mode";
        param.score = score;
        param.time = totalTime;
        param.wordNum = correctCount;
        param.isTryMode = Reg.isInTryMode;
        param.isTrySuccess = isSuccessTry;
        param.callback = delegate
        {
            // After a successful try the game goes to the main scene. Otherwise a new game starts.
            if (Reg.isInTryMode && isSuccessTry)
            {
                SceneHelper.GotoMainScene(true);
            }
            else
            {
                Load();
            }
        };

        SetBestScore(param);
        PlatformUtils.ReportEvent("emoji_mode", "finish", string.Format("{0}", correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, param);
    }


    private void SetBestScore(TimeLimitedRewardDialogParam dialogParam)
	{
		// The default of -100 lets any score, 0 included, become the first stored record.
		dialogParam.bestScore = CPlayerPrefs.GetInt("best_score", -100);
		if (score > dialogParam.bestScore)
		{
			CPlayerPrefs.SetInt("best_score", score);
			dialogParam.bestScore = score;
			dialogParam.isNewRecord = true;
		}
	}

    private int CalculateDiamondsBonus()
    {
        // The bonus is always 60, whatever the score.
        return 60;
    }

    public override void OnEscape()
	{
		// Escape opens the pause dialog only when no dialog is already showing.
		if (!MonoSingleton<DialogController>.Instance.IsDialogShowing())
		{
			var param = new SnakePauseDialogParam("emoji");
			param.isInTryMode = Reg.isInTryMode;
			param.callback = () =>
			{
			};
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, param);
		}
	}
}
