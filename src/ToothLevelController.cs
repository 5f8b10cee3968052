/*
 * Runs the tooth mode from scene start to game over. Initialize records where the view placed the
 * teeth and plier, and Load resets the game through WillLoad and then deals the first round
 * through DidLoad. During a round, Update moves the plier with the tilt and OnScreenTapped picks a
 * tooth for PullTooth. PullTooth scores the pull and animates it, then hands off to
 * OnRoundFinished, which deals another round or opens a dialog. The flags canMove, isInteractable,
 * isPaused and isRoundOver are shared by all these steps: outside events set the first three, and
 * a pull sets the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tooth mode: each round a row of teeth carries the words of one level; tilting the phone moves
/// the plier and a tap pulls the tooth under it. The odd word out (IsAnswer false, as with the
/// moles) is the bad tooth and scores; a good tooth costs one of three hearts.
/// </summary>
public class ToothLevelController : BaseController
{
    /// <summary>
    /// Set in Initialize and cleared in Deinitialize, so it is non-null only while this scene's
    /// controller is live.
    /// </summary>
    public static ToothLevelController Instance;

    [SerializeField] protected Text scoreText;
    [SerializeField] protected Text bestScoreText;
    /// <summary>
    /// UpdateHearts shows one heart for each round left, by index.
    /// </summary>
    [SerializeField] protected Image[] hearts;
    [SerializeField] protected RectTransform plier;
    /// <summary>
    /// Slots are filled in index order, and slots past the round's word count are hidden.
    /// </summary>
    [SerializeField] protected RectTransform[] teeth;
    /// <summary>
    /// Plier travel in units per second at a full sideways tilt (1g).
    /// </summary>
    [SerializeField] protected float plierSpeed = 1500f;

    protected MiscLevelInfo levelInfo;
    /// <summary>
    /// Parallel to teeth: toothAnswers[i] is the word shown on teeth[i].
    /// </summary>
    protected List<MiscAnswerInfo> toothAnswers = new List<MiscAnswerInfo>();
    protected Vector2[] toothPositions;
    protected Vector2 plierPosition;

    protected int score;
    protected int correctCount;
    protected float totalTime;
    /// <summary>
    /// Hearts per game; remainingRounds counts down from it on each wrong pull.
    /// </summary>
    protected int totalRounds = 3;
    protected int remainingRounds;

    /// <summary>
    /// canMove gates only Update, and isInteractable gates only taps; both are switched by
    /// NextRound and by the two bool events.
    /// </summary>
    private bool canMove;
    private bool isInteractable;
    private bool isPaused;
    /// <summary>
    /// True from the moment of a pull until NextRound deals again, blocking both movement and taps.
    /// </summary>
    private bool isRoundOver;
    private bool isSuccessTry;
    /// <summary>
    /// The x range of the used teeth, recomputed each round, so the plier can never leave the row
    /// of words.
    /// </summary>
    private float minX;
    private float maxX;
    private Sequence tweener;

    protected override void Initialize()
    {
        Instance = this;
        base.Initialize();

        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");

        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("toothCanMove", OnToothCanMove);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("toothInteractable", OnToothInteractable);
        // Any dialog opening freezes the plier, the timer and taps until every dialog is cleared.
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        GuideController.instance.Initialize();

        // The view's places of the teeth and the plier are where every round starts from.
        toothPositions = new Vector2[teeth.Length];
        for (int i = 0; i < teeth.Length; i++)
        {
            toothPositions[i] = teeth[i].anchoredPosition;
        }
        plierPosition = plier.anchoredPosition;
    }

    protected override void Deinitialize()
    {
        SoundHelper.ChangeBackgroundMusic("MainBG");

        // The names and handlers must match the adds in Initialize exactly, or the listeners
        // outlive the scene.
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("toothCanMove", OnToothCanMove);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("toothInteractable", OnToothInteractable);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);

        GuideController.instance.Deinitialize();

        // Killing without completing skips OnComplete, so a pull still animating cannot call
        // OnRoundFinished after teardown.
        tweener.Kill(false);
        tweener = null;

        base.Deinitialize();
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();
        PlatformUtils.ReportEvent("tooth_mode", "open", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_tooth_show");
    }

    public void Load()
    {
        WillLoad();
        DidLoad();
    }

    protected override IEnumerator DoAsyncAction()
    {
        yield return MonoSingleton<MiscLevelController>.Instance.LoadLevels(new ToothLevelData());
    }

    protected override void WillLoad()
    {
        // Stops an unfinished pull from a previous game, so its OnComplete cannot start a round in
        // the new game.
        tweener.Kill(false);
        tweener = null;

        score = 0;
        correctCount = 0;
        totalTime = 0;
        remainingRounds = totalRounds;
        isSuccessTry = false;
        isPaused = false;

        UpdateScore();
        // Read here only for display; SetBestScore is the one place that writes it.
        bestScoreText.text = string.Format("{0}", CPlayerPrefs.GetInt("tooth_best_score", 0));
        UpdateHearts();
    }

    protected override void DidLoad()
    {
        // Runs after WillLoad has reset the counters, and reads from the levels that DoAsyncAction
        // loaded.
        NextRound();

        AppHintRewardAd.NewModeReviveAd.LoadAd();
        AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    /// <summary>
    /// Deals the next level's words onto the teeth in random order; teeth beyond the words are
    /// hidden. Until the guide has been done once, moving and tapping wait for its tilt step.
    /// </summary>
    private void NextRound()
    {
        levelInfo = MonoSingleton<MiscLevelController>.Instance.GetNextLevel();
        // A copy, so shuffling does not reorder the level's own answer list.
        toothAnswers = new List<MiscAnswerInfo>(levelInfo.GetAllAnswerInfos());
        toothAnswers.Shuffle();

        // Starting the bounds reversed lets the first used tooth set both bounds.
        minX = float.MaxValue;
        maxX = float.MinValue;
        for (int i = 0; i < teeth.Length; i++)
        {
            bool used = i < toothAnswers.Count;
            teeth[i].gameObject.SetActive(used);
            // The previous pull lifted a tooth, so every slot goes back to its recorded place and
            // size.
            teeth[i].anchoredPosition = toothPositions[i];
            teeth[i].localScale = Vector3.one;
            if (used)
            {
                teeth[i].GetComponentInChildren<Text>().text = toothAnswers[i].Word;
                minX = Mathf.Min(minX, toothPositions[i].x);
                maxX = Mathf.Max(maxX, toothPositions[i].x);
            }
        }
        plier.anchoredPosition = plierPosition;
        isRoundOver = false;

        if (!Guide.IsDone(Guide.GuideType.ToothLevelGuide))
        {
            canMove = false;
            isInteractable = false;
            GuideController.instance.Show(Guide.GuideType.ToothLevelGuide, new ToothLevelGuideContext(ToothLevelGuideContext.State.Tip));
        }
        else
        {
            canMove = true;
            isInteractable = true;
        }
    }

    void Update()
    {
        if (!canMove || isPaused || isRoundOver)
        {
            return;
        }
        // Only time spent steering counts, so dialogs and pull animations are left out of the time
        // passed to the end dialogs.
        totalTime += Time.deltaTime;

        // The plier follows the sideways tilt and stays over the row of teeth.
        Vector2 position = plier.anchoredPosition;
        // For example, a tilt of 0.5 over a 0.02 s frame moves 0.5 × 1500 × 0.02 = 15 units before
        // the clamp.
        position.x = Mathf.Clamp(position.x + Input.acceleration.x * plierSpeed * Time.deltaTime, minX, maxX);
        plier.anchoredPosition = position;
    }

    /// <summary>
    /// The tap on the play area: pulls the tooth nearest the plier.
    /// </summary>
    public void OnScreenTapped()
    {
        if (!isInteractable || isPaused || isRoundOver || toothAnswers.Count == 0)
        {
            return;
        }
        // The first real tap completes the guide, so later rounds start with movement and taps
        // enabled.
        if (!Guide.IsDone(Guide.GuideType.ToothLevelGuide))
        {
            GuideController.instance.Done(Guide.GuideType.ToothLevelGuide);
        }

        // Nearest by x only; the strict comparison keeps the lower index on a tie. With teeth at x
        // −200, 0 and 200 and the plier at 90, index 1 wins (90 against 110).
        int index = 0;
        float x = plier.anchoredPosition.x;
        for (int i = 1; i < toothAnswers.Count && i < teeth.Length; i++)
        {
            if (Mathf.Abs(toothPositions[i].x - x) < Mathf.Abs(toothPositions[index].x - x))
            {
                index = i;
            }
        }
        PullTooth(index, !toothAnswers[index].IsAnswer);
    }

    /// <summary>
    /// The plier drops onto the tooth and lifts it out; the round ends once both are back up.
    /// </summary>
    private void PullTooth(int index, bool success)
    {
        // Set first, so a second tap during the animation returns early.
        isRoundOver = true;
        RectTransform tooth = teeth[index];
        Vector2 toothPosition = tooth.anchoredPosition;
        // The plier drops halfway toward the tooth. With the plier at y 400 and the tooth at y 0,
        // it goes down to y 200.
        Vector2 down = new Vector2(toothPosition.x, plierPosition.y - (plierPosition.y - toothPosition.y) * 0.5f);

        // The score or lost heart is applied at once, before the animation plays.
        if (success)
        {
            score += 10;
            ++correctCount;
            UpdateScore();
            NumberAnim.instance.Show(10);
            SoundHelper.Correct(1);
        }
        else
        {
            --remainingRounds;
            UpdateHearts();
            SoundHelper.Error();
        }

        tweener = DOTween.Sequence();
        tweener.Append(plier.DOAnchorPos(down, 0.2f));
        // The plier climbs back to its start height, and the joined tween raises the tooth by the
        // same distance at the same time. In the example, both rise 200 together, and then the
        // sequence waits 0.5 s.
        tweener.Append(plier.DOAnchorPos(new Vector2(toothPosition.x, plierPosition.y), 0.3f));
        tweener.Join(tooth.DOAnchorPos(toothPosition + new Vector2(0, plierPosition.y - down.y), 0.3f));
        tweener.AppendInterval(0.5f);
        tweener.OnComplete(() =>
        {
            tweener = null;
            OnRoundFinished();
        });
    }

    /// <summary>
    /// A trial is won at 10 bad teeth (100 points); out of hearts the game is over.
    /// </summary>
    private void OnRoundFinished()
    {
        // The trial check comes first, so ten good pulls win even when the last heart has just
        // been lost.
        if (Reg.isInTryMode && correctCount >= 10)
        {
            isSuccessTry = true;
            ShowGameOverDialog();
        }
        else if (remainingRounds <= 0)
        {
            ShowGameOverDialog();
        }
        else
        {
            NextRound();
        }
    }

    private void UpdateScore()
    {
        // In a trial, the score is shown against the 100-point goal.
        scoreText.text = Reg.isInTryMode ? string.Format("{0}/100", score) : string.Format("{0}", score);
    }

    private void UpdateHearts()
    {
        for (int i = 0; i < hearts.Length; ++i)
        {
            // A lost heart is dimmed to 0.4 alpha rather than hidden.
            hearts[i].SetAlpha(i < remainingRounds ? 1 : 0.4f);
        }
    }

    public void ShowGameOverDialog()
    {
        if (Reg.isInTryMode)
        {
            SnakeFinishDialogParam finishParam = new SnakeFinishDialogParam("tooth");
            finishParam.isInTryMode = true;
            finishParam.isTrySucceed = isSuccessTry;
            finishParam.score = score;
            // The trial result dialog gets a fixed 60 bonus diamonds, and replaying restarts the
            // whole game through Load.
            finishParam.bonusDiamonds = 60;
            finishParam.callback = delegate
            {
                Load();
            };
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog, DialogShow.REPLACE_CURRENT, finishParam);
            return;
        }

        // As in the other word modes, the continue offer comes first until a continue has been
        // taken by video.
        if (!CPlayerPrefs.GetBool("is_tooth_show_continue", false))
        {
            ShowContinueDialog();
        }
        else
        {
            ShowRestartDialog();
        }
    }

    public void ShowContinueDialog()
    {
        ModeContinueDialogParam dialogParam = new ModeContinueDialogParam();
        dialogParam.from = "tooth_mode";
        dialogParam.score = score;
        dialogParam.time = totalTime;
        dialogParam.wordNum = correctCount;
        dialogParam.callback = delegate
        {
            // isContinue is read when the dialog calls back, so it reflects the player's choice.
            if (dialogParam.isContinue)
            {
                // A continue keeps the score and refills the hearts.
                remainingRounds = totalRounds;
                UpdateHearts();
                NextRound();
            }
            else
            {
                ShowRestartDialog();
            }
        };
        // The best score is saved when the continue offer opens, before the player decides.
        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("tooth_mode", "continue", string.Format("{0}", correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    public void ShowRestartDialog()
    {
        TimeLimitedRewardDialogParam dialogParam = new TimeLimitedRewardDialogParam();
        dialogParam.from = "tooth_mode";
        dialogParam.score = score;
        dialogParam.time = totalTime;
        dialogParam.wordNum = correctCount;
        dialogParam.callback = delegate
        {
            Load();
        };
        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("tooth_mode", "finish", string.Format("{0}", correctCount));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    private void SetBestScore(TimeLimitedRewardDialogParam dialogParam)
    {
        // Only a strictly higher score replaces the stored best.
        dialogParam.bestScore = CPlayerPrefs.GetInt("tooth_best_score", 0);
        // A tie keeps the stored value and does not flag a new record.
        if (score > dialogParam.bestScore)
        {
            CPlayerPrefs.SetInt("tooth_best_score", score);
            dialogParam.bestScore = score;
            dialogParam.isNewRecord = true;
        }
    }

    private void OnToothCanMove(AppEvent<bool> evt)
    {
        canMove = evt.data;
    }

    private void OnToothInteractable(AppEvent<bool> evt)
    {
        isInteractable = evt.data;
    }

    private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
    {
        // Every dialog type pauses the game, including the pause dialog itself.
        isPaused = true;
    }

    private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
    {
        isPaused = false;
    }

    public void OnPauseClicked()
    {
        SoundHelper.Button();
        ShowPauseDialog();
        UserBehaviorUtil.TrackUserBehavior("cl_tooth_mode", "pause", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_pause");
    }

    public override void OnEscape()
    {
        // Escape opens the pause dialog only when no dialog is up, so it never replaces an open
        // dialog.
        if (!MonoSingleton<DialogController>.Instance.IsDialogShowing())
        {
            ShowPauseDialog();
        }
    }

    private void ShowPauseDialog()
    {
        SnakePauseDialogParam dialogParam = new SnakePauseDialogParam("tooth");
        // The pause dialog is told whether this is a trial, as the finish dialog is.
        dialogParam.isInTryMode = Reg.isInTryMode;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }
}
