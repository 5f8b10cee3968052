/*
 * Runs the nail challenge mode. The operating zone reports each round through the
 * "roundWillFinish" and "roundFinished" events. This controller scores each hit, takes one of
 * totalRounds lives on a miss, and brings in the next level with a slide. From the second round
 * on, a frame-timer countdown drains the progress bar, with less time as roundLevel grows, and any
 * opened dialog pauses it. Load resets the whole run, while ContinueLoad restores lives but keeps
 * score and time.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class NailItController : BaseController
{
    /// <summary>
    /// Set in Initialize and cleared in Deinitialize, so it is null outside that window.
    /// </summary>
    public static NailItController Instance;

    [SerializeField] protected Text scoreText;
    [SerializeField] protected Text scoreLabelText;
    [SerializeField] protected Text bestScoreText;
    [SerializeField] protected Text bestScoreLabelText;
    [SerializeField] protected Text tryModeScoreText;

    [SerializeField] protected Image maskImage;

    [SerializeField] protected Text gameOverText;
    [SerializeField] protected Image[] hearts;
    [SerializeField] protected GameObject loseHeartPrefab;
    [SerializeField] protected Slider progressBar;
    [SerializeField] protected Image heartInProgressBar;
    [SerializeField] protected NailItOperatingZone operatingZone;
    [SerializeField] protected Text guideText;

    [SerializeField] protected GameObject challengeTargetMask;
    [SerializeField] protected FrameTimer frameTimer;

    /// <summary>
    /// Lives per run; a missed round costs one, and UpdateHearts shows remainingRounds of them at
    /// full alpha.
    /// </summary>
    protected int totalRounds = 3;
    protected MiscLevelInfo levelInfo;
    protected int score;
    /// <summary>
    /// Seconds spent inside running countdowns only, summed in OnTimeUpdated and passed to the end
    /// dialogs.
    /// </summary>
    protected float totalTime;
    protected int correctCount;
    protected int remainingRounds;

    /// <summary>
    /// Counts rounds from 1 within a run; it decides whether the guide shows, whether a countdown
    /// starts and how long it lasts.
    /// </summary>
    private int roundLevel = 1;
    /// <summary>
    /// Full length of the current countdown, kept so the progress bar can show the remaining
    /// fraction.
    /// </summary>
    private float duration;
    /// <summary>
    /// Seconds left in the current countdown; zero or less means no countdown is running, which
    /// OnDialogsCleared relies on.
    /// </summary>
    private float countDownTime;
    private Sequence gameOverTweener;
	/// <summary>
	/// Set when a try-mode run ends, true after ten correct rounds, and read by the end dialogs.
	/// </summary>
	private bool isSuccessTry = false;

    protected override void Initialize()
    {
        NailItController.Instance = this;

        base.Initialize();

        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");

        Reg.EventDispatcher.AddEventListener<AppEvent>("gameIsReady", OnAllReady);

        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);

        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        // Timer ticks drive the countdown through OnTimeUpdated; the handler is removed again in
        // Deinitialize.
        this.frameTimer.onTimeUpdated += OnTimeUpdated;

        this.operatingZone.Initialize();
    }

    protected override void Deinitialize()
    {
        SoundHelper.ChangeBackgroundMusic("MainBG");

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("gameIsReady", OnAllReady);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        this.frameTimer.onTimeUpdated -= OnTimeUpdated;

        this.operatingZone.Deinitialize();
        // Kills any game-over sequence still playing so its completion cannot open a dialog after
        // teardown.
        this.gameOverTweener.Kill();
        this.gameOverTweener = null;

        base.Deinitialize();

        NailItController.Instance = null;
    }

    protected override void Start()
    {
        base.Start();
        PlatformUtils.ReportEvent("nail_mode", "open", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_nail_show");
    }

    /// <summary>
    /// Full restart: WillLoad resets score, lives and labels, then DidLoad brings in a level.
    /// </summary>
    public void Load()
    {
        this.WillLoad();
        this.DidLoad();
    }

    /// <summary>
    /// Resumes a lost run after the continue dialog: lives and roundLevel are reset, but score,
    /// correctCount and totalTime carry over. RefreshLevel(false, false) keeps the current
    /// levelInfo and skips the slide, so that level is set up again in place.
    /// </summary>
    public void ContinueLoad()
    {
        this.frameTimer.Stop();
        this.gameOverTweener.Kill();
        this.gameOverTweener = null;

        this.remainingRounds = this.totalRounds;
        this.roundLevel = 1;
        this.guideText.gameObject.SetActive(false);
        this.UpdateHearts();
        this.maskImage.gameObject.SetActive(false);

        this.RefreshLevel(false, false);

    }

    protected override IEnumerator DoAsyncAction()
    {
        // Loads the nail level set into MiscLevelController before play; GetNextLevel later draws
        // from it.
        yield return MonoSingleton<MiscLevelController>.Instance.LoadLevels(new NailLevelData());
    }

    protected override void WillLoad()
    {
        this.frameTimer.Stop();
        this.gameOverTweener.Kill();
        this.gameOverTweener = null;

        this.score = 0;
        // Try mode swaps the score and best labels for a single "n/100" counter; ten hits of 10
        // points fill it.
        if (Reg.isInTryMode)
        {
            this.scoreText.gameObject.SetActive(false);
            this.bestScoreText.gameObject.SetActive(false);
            this.scoreLabelText.gameObject.SetActive(false);
            this.bestScoreLabelText.gameObject.SetActive(false);

            this.tryModeScoreText.gameObject.SetActive(true);
            this.tryModeScoreText.text = string.Format("{0}/100", this.score);
        }
        else
        {
            this.scoreText.gameObject.SetActive(true);
            this.bestScoreText.gameObject.SetActive(true);
            this.scoreLabelText.gameObject.SetActive(true);
            this.bestScoreLabelText.gameObject.SetActive(true);
            this.tryModeScoreText.gameObject.SetActive(false);

            this.scoreText.text = string.Format("{0}", this.score);
            // Shows the stored best, falling back to the fresh score of 0 when nothing is stored
            // yet.
            this.bestScoreText.text = string.Format("{0}", CPlayerPrefs.GetInt("nail_best_score", this.score));
        }

        this.totalTime = 0;
        this.correctCount = 0;
        this.remainingRounds = this.totalRounds;
        this.roundLevel = 1;
        this.guideText.gameObject.SetActive(true);
        this.UpdateHearts();
        this.maskImage.gameObject.SetActive(false);
    }

    protected override void DidLoad()
    {
        this.RefreshLevel(false, true);
		
		AppHintRewardAd.NewModeReviveAd.LoadAd();
		AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    /// <summary>
    /// Sets up the operating zone for the next round. With refresing true, a copy of the zone keeps
    /// showing the old round while the real zone, given new data, slides in from the right over
    /// 0.35 s and the copy slides off left over 0.4 s.
    /// </summary>
    private void RefreshLevel(bool refreshLevelInfo = true, bool refresing = true)
    {
        // Each round starts with a full bar and an undimmed heart, undoing what a countdown or a
        // miss left behind.
        this.progressBar.value = 1;
        this.heartInProgressBar.SetAlpha(1);

        // Reduces to "refreshLevelInfo or no level yet": a false flag keeps the current levelInfo
        // once one exists.
        if ((!refreshLevelInfo && levelInfo == null) || refreshLevelInfo)
        {
            this.levelInfo = MonoSingleton<MiscLevelController>.Instance.GetNextLevel();
        }

        // The guide and the try-mode target only belong to the first round of a run.
        if (roundLevel > 1)
        {
            this.guideText.gameObject.SetActive(false);
            challengeTargetMask.SetActive(false);
        }
        else
        {
            this.guideText.gameObject.SetActive(true);
            if (Reg.isInTryMode) {
                challengeTargetMask.SetActive(true);
                ChallengeTargetAnim anim = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                anim.Play(0);
            }
            else {
                challengeTargetMask.SetActive(false);
            }
        }
        NailItOperatingZone prevZone = null;
        if (refresing)
        {
            // The copy is made before SetData, so it still holds the previous round's state.
            prevZone = Instantiate(operatingZone, operatingZone.transform.parent);
        }
        operatingZone.SetData(this.levelInfo, roundLevel > 1);
        if (null != prevZone)
        {

            prevZone.HideHammer();
            var pos = operatingZone.myTransform.anchoredPosition;
            // Moves the new zone right by its own width, e.g. a 720-wide zone starts at x = 720
            // and slides to 0 while the copy moves to x = -720.
            pos.x = operatingZone.myTransform.rect.size.x;
            operatingZone.myTransform.anchoredPosition = pos;
            var seq = DOTween.Sequence();
            seq.Append(prevZone.myTransform.DOAnchorPos(new Vector2(-pos.x, pos.y), 0.4f));
            seq.Join(operatingZone.myTransform.DOAnchorPos(new Vector2(0, pos.y), 0.35f));
            seq.OnComplete(delegate ()
            {
                // The copy is deinitialized and destroyed only after both slides have finished.
                prevZone.Deinitialize();
                DestroyImmediate(prevZone.gameObject);
                prevZone = null;
            });
        }
    }

    /// <summary>
    /// Handles "gameIsReady": items show, the guide runs until "done_nail_guide" is set, and a
    /// countdown starts only from round 2; round 1 has no time limit.
    /// </summary>
    protected virtual void OnAllReady(AppEvent evt)
    {
        this.operatingZone.ShowItems();

        if (!CPlayerPrefs.GetBool("done_nail_guide", false))
        {
            this.operatingZone.ShowGuide();
        }

        if (this.roundLevel > 1)
        {
            this.StartCountingDown();
        }
    }

    /// <summary>
    /// The countdown stops whatever the result. A hit adds 10 points and one to correctCount; a
    /// miss costs a life, dims the progress-bar heart and spawns the lose-heart effect on it.
    /// </summary>
    protected virtual void OnRoundWillFinish(AppEvent<bool> evt)
    {
        this.frameTimer.Stop();

        if (evt.data)
        {
            int score = 10;
            this.score += score;

            if (Reg.isInTryMode)
            {
                this.tryModeScoreText.text = string.Format("{0}/100", this.score);
            }
            else
            {
                this.scoreText.text = string.Format("{0}", this.score);
            }

            this.correctCount++;

            NumberAnim.instance.Show(score);
        }
        else
        {
            this.remainingRounds--;
            this.heartInProgressBar.SetAlpha(0.4f);
            Instantiate(this.loseHeartPrefab, this.heartInProgressBar.transform);
            this.UpdateHearts();
        }
    }

	//Try测试模式
    protected virtual void OnRoundFinished(AppEvent<bool> evt)
    {
		// roundLevel is raised before RefreshLevel so the next round counts as a later one.
		// correctCount was already raised in OnRoundWillFinish, so the tenth hit reads 10 here and
		// opens the dialog at once as a success. A miss with no lives left ends the run as a
		// failure through the game-over animation.
		if(Reg.isInTryMode){
			roundLevel ++;
			if(evt.data){
				if(correctCount < 10){
					this.RefreshLevel(true,true);
				}else{
					isSuccessTry = true;
					this.ShowGameOverDialog();
				}
			}else{
				if(this.remainingRounds > 0){
					this.RefreshLevel(true,true);
				}else{
					isSuccessTry = false;
					FinishGame();
				}
			}
		}else{
			 // Outside try mode a hit always goes on to a new level; only running out of lives
			 // ends the run.
			 this.roundLevel++;

		        if (evt.data)
		        {
		            this.RefreshLevel(true);
		        }
		        else
		        {
		            if (this.remainingRounds > 0)
		            {
		                this.RefreshLevel(true);
		            }
		            else
		            {
		                this.FinishGame();
		            }
		        }
		}
    }

    /// <summary>
    /// With 3 hearts and remainingRounds at 1, heart 0 stays at full alpha and hearts 1 and 2 drop
    /// to 0.4.
    /// </summary>
    private void UpdateHearts()
    {
        for (var i = 0; i < this.hearts.Length; i++)
        {
            if (i < this.remainingRounds)
            {
                this.hearts[i].SetAlpha(1);
            }
            else
            {
                this.hearts[i].SetAlpha(0.4f);
            }
        }
    }

    private void FinishGame()
    {
		this.ShowGameOver();
    }

    public void OnHomeClicked()
    {
        SoundHelper.Button();

        var dialogParam = new SnakePauseDialogParam("nail");
        dialogParam.isInTryMode = Reg.isInTryMode;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        UserBehaviorUtil.TrackUserBehavior("cl_nail_mode", "pause", false);
    }

    public void OnPauseClicked()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuitGame, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING);
    }

    private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
    {
        if (null != this.frameTimer)
        {
            this.frameTimer.Pause();
        }
    }

    private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
    {
        if (this.countDownTime > 0 && null != this.frameTimer)
        {
            this.frameTimer.Resume();
        }
    }

    /// <summary>
    /// Time drops as roundLevel grows: round 2 gets 4.2 s, round 12 gets 2.8 s, and round 150 and
    /// beyond gets 0.25 s, each before the added second.
    /// </summary>
    private void StartCountingDown()
    {
        if (this.roundLevel < 5)
        {
            this.countDownTime = 4.2f;
        }
        else if (this.roundLevel < 10)
        {
            this.countDownTime = 3.5f;
        }
        else if (this.roundLevel < 15)
        {
            this.countDownTime = 2.8f;
        }
        else if (this.roundLevel < 20)
        {
            this.countDownTime = 1.7f;
        }
        else if (this.roundLevel < 30)
        {
            this.countDownTime = 1.2f;
        }
        else if (this.roundLevel < 50)
        {
            this.countDownTime = 0.9f;
        }
        else if (this.roundLevel < 80)
        {
            this.countDownTime = 0.7f;
        }
        else if (this.roundLevel < 100)
        {
            this.countDownTime = 0.5f;
        }
        else if (this.roundLevel < 150)
        {
            this.countDownTime = 0.3f;
        }
        else
        {
            this.countDownTime = 0.25f;
        }

        // NOTICE: 延迟1秒
        this.countDownTime += 1;

        // duration takes the full value, e.g. 5.2 s for round 3, so the bar starts at 1.
        this.duration = this.countDownTime;
        this.frameTimer.Play();
    }

    /// <summary>
    /// Ends a countdown that ran out: zeroing countDownTime keeps OnDialogsCleared from resuming
    /// the timer, the bar empties and the zone's items are hidden.
    /// </summary>
    private void StopCountingDown()
    {
        this.countDownTime = 0;
        this.frameTimer.Stop();
        this.progressBar.value = 0;

        this.operatingZone.HideItems();
    }

    /// <summary>
    /// While time remains, each tick adds to totalTime and sets the bar to the remaining fraction,
    /// e.g. 2.6 s left of 5.2 s gives 0.5.
    /// </summary>
    private void OnTimeUpdated(float deltaTime, float frameTime)
    {
        this.countDownTime -= deltaTime;

        if (this.countDownTime <= 0)
        {
            this.StopCountingDown();
        }
        else
        {
            this.totalTime += deltaTime;
            this.progressBar.value = Mathf.Max(0f, Mathf.Min(1f, this.countDownTime / this.duration));
        }
    }

    /// <summary>
    /// The text starts at zero scale, since Vector3.forward has x and y of 0. It pops to 1.13,
    /// drops back to 0.9 and settles at 1 over 0.67 s while the mask fades to 0.4 from time 0.
    /// After a further 0.2 s the end dialog opens.
    /// </summary>
    private void ShowGameOver()
    {
        this.gameOverText.transform.localScale = Vector3.forward;
        this.maskImage.SetAlpha(0);
        this.maskImage.gameObject.SetActive(true);

        this.gameOverTweener = DOTween.Sequence();
        this.gameOverTweener.Append(this.gameOverText.transform.DOScale(Vector3.one * 1.13f, 0.27f));
        this.gameOverTweener.Append(this.gameOverText.transform.DOScale(Vector3.one * 0.9f, 0.15f));
        this.gameOverTweener.Append(this.gameOverText.transform.DOScale(Vector3.one, 0.25f));
		
        this.gameOverTweener.Insert(0, this.maskImage.DOFade(0.4f, 0.25f));
        this.gameOverTweener.AppendInterval(0.2f);
        this.gameOverTweener.OnComplete(delegate ()
        {
            // NOTICE: Game over每次必定弹窗
			this.ShowGameOverDialog();
        });
    }
	
	/// <summary>
	/// In try mode the finish dialog's callback reloads the run; outside it,
	/// "is_nail_show_continue" picks between the continue and restart dialogs.
	/// </summary>
	public void ShowGameOverDialog(){
		this.maskImage.gameObject.SetActive(false);
		// Try版结束的时候
		if(Reg.isInTryMode){
			var dialogParam = new SnakeFinishDialogParam("nail");
			dialogParam.isInTryMode = Reg.isInTryMode;
			dialogParam.isTrySucceed = isSuccessTry;
			dialogParam.score = score;
			dialogParam.bonusDiamonds = this.CalculateDiamondsBonus();
			dialogParam.callback = delegate()
			{
				this.Load();
			};
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, dialogParam);
		}else if (!CPlayerPrefs.GetBool("is_nail_show_continue"))
		{
			this.ShowContinueDialog();
		}
		else
		{
			this.ShowRestartDialog();
		}
	}

    /// <summary>
    /// The callback hands the same param back to Continue, which reads isContinue to choose between
    /// ContinueLoad and the restart dialog.
    /// </summary>
    public void ShowContinueDialog()
    {
        var dialogParam = new ModeContinueDialogParam()
        {
			  from = "nail_mode",
            score = this.score,
            time = this.totalTime,
            wordNum = this.correctCount,
			isTryMode = Reg.isInTryMode,
			isTrySuccess = isSuccessTry
        };
        dialogParam.callback = delegate ()
        {
            this.Continue(dialogParam);
        };

        // SetBestScore takes a TimeLimitedRewardDialogParam, so ModeContinueDialogParam is
        // accepted here as a type derived from it.
        this.SetBestScore(dialogParam);
        PlatformUtils.ReportEvent("nail_mode", "continue", string.Format("{0}", this.correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    private void Continue(ModeContinueDialogParam dialogParam)
    {
        if (dialogParam.isContinue)
        {
            this.ContinueLoad();
        }
        else
        {
            this.ShowRestartDialog();
        }
    }

    public void ShowRestartDialog()
    {
        var dialogParam = new TimeLimitedRewardDialogParam()
        {
            from = "nail_mode",
            score = this.score,
            time = this.totalTime,
            wordNum = this.correctCount,
			isTryMode = Reg.isInTryMode,
			isTrySuccess = isSuccessTry,
            callback = delegate ()
            {
				// A successful try run returns to the main scene; every other case restarts the
				// mode with Load.
				if(Reg.isInTryMode && isSuccessTry){
                    SceneHelper.GotoMainScene(true);
				}else{
                this.Load();
				}
            }
        }
        ;

        this.SetBestScore(dialogParam);
        PlatformUtils.ReportEvent("nail_mode", "finish", string.Format("{0}", this.correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// A missing stored score reads as -100, so the first finished run, even at 0 points, is saved
    /// and flagged as a record; ties don't count.
    /// </summary>
    private void SetBestScore(TimeLimitedRewardDialogParam dialogParam)
    {
        dialogParam.bestScore = CPlayerPrefs.GetInt("nail_best_score", -100);
        if (this.score > dialogParam.bestScore)
        {
            dialogParam.bestScore = this.score;
            CPlayerPrefs.SetInt("nail_best_score", dialogParam.bestScore);
            dialogParam.isNewRecord = true;
        }
    }

    /// <summary>
    /// Try-mode finish dialogs always offer a fixed 60 diamonds.
    /// </summary>
    private int CalculateDiamondsBonus()
    {
        return 60;
    }

    /// <summary>
    /// Back is ignored while any dialog is up; otherwise it opens the same pause dialog as the home
    /// button, without the tracking call.
    /// </summary>
    public override void OnEscape()
    {
        if (MonoSingleton<DialogController>.Instance.IsDialogShowing())
            return;

        var dialogParam = new SnakePauseDialogParam("nail");
        dialogParam.isInTryMode = Reg.isInTryMode;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }
}
