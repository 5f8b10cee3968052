/*
 * Runs the snake challenge mode around two parts: a NewSnakeStrategy that loads levels, names the
 * current one and advances after a win, and a NewSnakeOperatingZone that plays the run. Zone
 * events drive it: "roundWord" counts correct words, "roundWillFinish" records success or takes a
 * life, and "roundFinished" either resumes with the lives left or ends the game. Every ending
 * opens the finish dialog, whose callback calls Load for a fresh run. Opened dialogs pause the
 * zone, clearing them resumes it, and "addDiamondsAction" floats a diamond at a given point.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using DG.Tweening;

public class NewSnakeController : BaseController
{
    public static NewSnakeController Instance;

    [SerializeField] protected Text scoreText;
    [SerializeField] protected Text levelText;
    [SerializeField] protected NewSnakeOperatingZone operatingZone;
    [SerializeField] protected GameObject gameOver;
    [SerializeField] protected Text gameOverText;
    [SerializeField] protected Text gameOverTipText;
    [SerializeField] protected Text playButtonText;
    [SerializeField] protected ParticleSystem systemConfetti;
    [SerializeField] protected Button giveUpButton;
    [SerializeField] protected Button rightButton;
    [SerializeField] protected RectTransform effectLayerTransform;
    [SerializeField] protected Image diamondImage;

    [SerializeField] protected GameObject challengeTargetMask;

    protected NewSnakeStrategy strategy;

    /// <summary>
    /// With this default of one life, the first failed round ends the game.
    /// </summary>
    protected int totalRounds = 1;
    protected int remainingRounds;
    /// <summary>
    /// Result of the latest round, set in OnRoundWillFinish and read when the round finishes and
    /// when the player continues.
    /// </summary>
    protected bool success;
    protected int correctCount;

    protected override void Initialize()
    {
        NewSnakeController.Instance = this;

        base.Initialize();

        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland3");

        Reg.EventDispatcher.AddEventListener<AppEvent<bool, string>>("roundWord", OnRoundWord);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);

        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        Reg.EventDispatcher.AddEventListener<AppEvent<Vector3>>("addDiamondsAction", OnAddDiamondsAction);

        // Created once here and disposed in Deinitialize; every Load reuses the same strategy.
        this.strategy = this.CreateStrategy();

        this.operatingZone.Initialize();
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_snake_show");
    }

    protected override void Deinitialize()
    {
        SoundHelper.ChangeBackgroundMusic("MainBG");

        this.operatingZone.Deinitialize();
        this.strategy.Dispose();
        this.strategy = null;

        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool, string>>("roundWord", OnRoundWord);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<Vector3>>("addDiamondsAction", OnAddDiamondsAction);

        base.Deinitialize();

        NewSnakeController.Instance = null;
    }

    protected NewSnakeStrategy CreateStrategy()
    {
        return new NewSnakeStrategy();
    }

    public void Load()
    {
        this.WillLoad();
        this.DidLoad();
    }

    /// <summary>
    /// Reloads the strategy's levels on every load, then resets the word counter, success flag and
    /// lives, and hides the game-over panel and confetti.
    /// </summary>
    protected override void WillLoad()
    {
        this.strategy.LoadLevels();

        GameLevel gameLevel = this.strategy.GetGameLevel();
        this.levelText.text = string.Format("Level: {0}", this.strategy.GetGameLevelOrdinal());

        this.success = false;
        this.correctCount = 0;
        this.scoreText.text = string.Format("Words: {0}", this.correctCount);
        this.remainingRounds = this.totalRounds;
        this.gameOver.SetActive(false);

        if (null != this.systemConfetti)
        {
            this.systemConfetti.gameObject.SetActive(false);
        }
    }

    protected override void DidLoad()
    {
        this.RefreshLevel(false);
		AppHintRewardAd.NewModeReviveAd.LoadAd();
		AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    protected override IEnumerator DoAsyncAction()
    {
        yield return null;
    }

    /// <summary>
    /// true resumes the current run with the lives left after a failed round; false starts a new
    /// run on the strategy's current level.
    /// </summary>
    private void RefreshLevel(bool isRefreshLevelInfo)
    {
        if (isRefreshLevelInfo)
        {
            challengeTargetMask.SetActive(false);
            this.operatingZone.ContinuePlay(this.remainingRounds);
        }
        else
        {
            if (Reg.isInTryMode)
            {
                challengeTargetMask.SetActive(true);
                ChallengeTargetAnim anim = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                // The zone's Pause is invoked by name 0.1 s after the run starts, so a try run
                // waits until the target animation calls this resume callback.
                anim.OnSetActiveFalseAction(delegate
                {
					operatingZone.Resume();
                });
                anim.Play(1);
                this.operatingZone.StartRun(this.strategy.GetGameLevel(), this.remainingRounds);
                this.operatingZone.Invoke("Pause", 0.1f);
            }
            else
            {
                this.operatingZone.StartRun(this.strategy.GetGameLevel(), this.remainingRounds);
            }
        }
    }

    /// <summary>
    /// Only correct words count; the string carried by the event isn't used here.
    /// </summary>
    protected virtual void OnRoundWord(AppEvent<bool, string> evt)
    {
        if (evt.first)
        {
            this.correctCount++;
            this.scoreText.text = string.Format("Words: {0}", this.correctCount);
        }
    }

    protected virtual void OnRoundWillFinish(AppEvent<bool> evt)
    {
        this.success = evt.data;

        // Only failures cost a life; the result itself is kept for OnRoundFinished.
        if (!this.success)
        {
            this.remainingRounds--;
        }
    }

    /// <summary>
    /// A success always ends the game; a failure ends it only when no lives are left.
    /// </summary>
    protected virtual void OnRoundFinished(AppEvent<bool> evt)
    {
        if (this.success)
        {
            this.FinishGame();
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

    /// <summary>
    /// Only a success advances the strategy. Score and bonus come from the word count, e.g. 7 words
    /// give 70 points and 35 diamonds.
    /// </summary>
    private void FinishGame()
    {
        if(this.success){
			strategy.MoveToNext();
		}
        gameOver.SetActive(false);

        var dialogParam = new SnakeFinishDialogParam("snake");
        dialogParam.isInTryMode = Reg.isInTryMode;
        dialogParam.isTrySucceed = success;
        dialogParam.score = correctCount * 10;
        dialogParam.bonusDiamonds = this.CalculateDiamondsBonus();
        dialogParam.callback = delegate()
        {
            this.Load();
        };

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// Back does nothing while a dialog is up; otherwise it opens the pause dialog, as
    /// OnPauseClicked does without the tracking calls.
    /// </summary>
    public override void OnEscape()
    {
        if (MonoSingleton<DialogController>.Instance.IsDialogShowing())
            return;

        var dialogParam = new SnakePauseDialogParam("snake");
        dialogParam.isInTryMode = Reg.isInTryMode;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    /// <summary>
    /// Any opened dialog pauses the run; OnDialogsCleared resumes it once all are gone.
    /// </summary>
    private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
    {
        this.operatingZone.Pause();
    }

    private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
    {
        this.operatingZone.Resume();
    }

    public void OnPauseClicked()
    {
        var dialogParam = new SnakePauseDialogParam("snake");
        dialogParam.isInTryMode = Reg.isInTryMode;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
        UserBehaviorUtil.TrackUserBehavior("cl_snake_mode", "pause", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_pause");
    }

    /// <summary>
    /// After a success the bonus is stored in Reg.RewardsForSnakeTry and play returns to the main
    /// scene, but only while the main level ordinal is under 100 and the strategy's ordinal is at
    /// least 1; otherwise the mode restarts with Load.
    /// </summary>
    public void OnContinueClicked()
    {
        if (this.success && MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal() < 100 && this.strategy.GetGameLevelOrdinal() >= 1)
        {
            Reg.RewardsForSnakeTry = this.CalculateDiamondsBonus();

            SceneHelper.GotoMainScene(true);
        }
        else
        {
            this.Load();
        }
    }

    public void onGiveIpClicked()
    {
        SceneHelper.GotoMainScene(true);
    }

    /// <summary>
    /// Five diamonds per correct word.
    /// </summary>
    private int CalculateDiamondsBonus()
    {
        return this.correctCount * 5;
    }

    /// <summary>
    /// Spawns a copy of diamondImage at the event's world point, starting invisible at zero scale.
    /// It fades in over 0.1 s while growing to full size in 0.25 s and rising 180 units in 0.3 s.
    /// It then holds for 0.3 s, shrinks to nothing in 0.3 s and is destroyed.
    /// </summary>
    private void OnAddDiamondsAction(AppEvent<Vector3> evt)
    {
        var image = GameObject.Instantiate<Image>(this.diamondImage);
        image.rectTransform.SetParent(this.effectLayerTransform, false);
        image.rectTransform.position = evt.data;
        image.rectTransform.localScale = Vector3.forward;
        image.SetAlpha(0);
        image.gameObject.SetActive(true);

        var tweener = DOTween.Sequence();
        tweener.Append(image.DOFade(1, 0.1f));
        tweener.Join(image.rectTransform.DOScale(1, 0.25f).SetEase(Ease.InOutBounce));
        tweener.Join(image.rectTransform.DOAnchorPos(image.rectTransform.anchoredPosition + new Vector2(0, 180), 0.3f).SetEase(Ease.Linear));
        tweener.AppendInterval(0.3f);
        tweener.Append(image.rectTransform.DOScale(0, 0.3f).SetEase(Ease.InOutElastic));
        // Both move targets are computed when the sequence is built, from the starting position,
        // so this step goes from 180 above the start to 50 below it.
        tweener.Join(image.rectTransform.DOAnchorPos(image.rectTransform.anchoredPosition + new Vector2(0, -50), 0.3f).SetEase(Ease.Linear));
        tweener.OnComplete(delegate()
        {
            GameObject.Destroy(image.gameObject);
        });
    }
}
