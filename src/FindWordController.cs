/*
 * Runs a picture quiz round by round. Each round shows an image with either a yes-or-no question
 * about one word (level type 1) or a multi-choice word selection, and the answer goes to
 * CheckAnswer. CheckAnswer dispatches roundWillFinish, which adds score or takes a life, and
 * ShowMark dispatches roundFinished after its mark animation, which loads the next level or ends
 * the game. From the second round on, a FrameTimer countdown runs, dialogs pause it, and a timeout
 * counts as a wrong answer. When lives run out, a game-over animation leads to continue or restart
 * dialogs, and try mode also ends with success after 10 correct answers.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FindWordController : BaseController {

    /// <summary>
    /// Set in Initialize and cleared in Deinitialize.
    /// </summary>
    public static FindWordController Instance;
    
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

    /// <summary>
    /// Shown at full alpha for each remaining life and dimmed to 0.4 otherwise, by UpdateHearts.
    /// </summary>
    [SerializeField] protected Image[] hearts;
    [SerializeField] protected GameObject loseHeartPrefab;

    [SerializeField] protected FrameTimer frameTimer;
    [SerializeField] protected Slider progressBar;
    [SerializeField] protected Image heartInProgressBar;
    [SerializeField] protected GameObject yesOrNo;

    [SerializeField]
    protected FindModeChoices multiChoices;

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

    private FindLevelData levelLoader;
    private FindLevelData.FindWordsLevel levelInfo;

    protected int score;
    protected float totalTime;
    protected int correctCount;

    /// <summary>
    /// Lives left: it starts at totalRounds, each wrong answer or timeout takes one, and reaching 0
    /// ends the game.
    /// </summary>
    protected int remainingRounds;
    protected int totalRounds = 3;

    /// <summary>
    /// Incremented on each roundFinished, and StartCountingDown picks the time limit from it.
    /// </summary>
    private int roundLevel = 1; // 第 N 关简单度, 从 1 开始
    private float duration;
    /// <summary>
    /// Also acts as a running flag: StopCountingDown sets it to 0, and OnDialogsCleared resumes the
    /// timer only while it is above 0.
    /// </summary>
    private float countDownTime; // 本关 N 秒内答题

    [SerializeField] private Sprite[] bgImageSprites;

    private Sequence gameOverTweener;

    /// <summary>
    /// Registers the same listeners that Deinitialize removes, and loads level data before any Load
    /// call needs it.
    /// </summary>
    protected override void Initialize() {
        base.Initialize();

        Instance = this;

        SoundHelper.ChangeBackgroundMusic("SummerTropicalIsland2");

        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.AddEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
        frameTimer.onTimeUpdated += OnTimeUpdated;

        multiChoices.OnUserSelectionFinish += OnUserSelectionFinish;

        levelLoader = new FindLevelData();
        levelLoader.LoadLevels();
    }

    protected override void Deinitialize() {
        SoundHelper.ChangeBackgroundMusic("MainBG");

        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundWillFinish", OnRoundWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("roundFinished", OnRoundFinished);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogOpened", OnDialogOpened);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Dialog.DialogType>>("dialogsCleared", OnDialogsCleared);
        frameTimer.onTimeUpdated -= OnTimeUpdated;

        multiChoices.OnUserSelectionFinish -= OnUserSelectionFinish;

        gameOverTweener.Kill();
        gameOverTweener = null;

        base.Deinitialize();
        Instance = null;
    }

    protected override void Start() {
        base.Start();

        PlatformUtils.ReportEvent("find_mode", "open", string.Empty);

        FirebaseAnalyticsUtil.recordUserBehavior ("Challenge_find_show");
    }

    /// <summary>
    /// WillLoad resets the score, lives and counters, then DidLoad fetches a level and shows the
    /// first round.
    /// </summary>
    public void Load() {
        WillLoad();
        DidLoad();
    }

    /// <summary>
    /// Restores lives and the round count but keeps score, totalTime and correctCount.
    /// RefreshLevel(false) reshows the current level instead of fetching a new one.
    /// </summary>
    public void ContinueLoad() {
        frameTimer.Stop();
        gameOverTweener.Kill();
        gameOverTweener = null;

        remainingRounds = totalRounds;
        roundLevel = 1;
        UpdateHearts();
        maskImage.gameObject.SetActive(false);

        RefreshLevel(false);
    }

    /// <summary>
    /// 游戏开始前的准备工作
    /// </summary>
    protected override void WillLoad()
    {
        frameTimer.Stop();
        gameOverTweener.Kill();
        gameOverTweener = null;

        score = 0;
        // Try mode shows the score as a fraction of 100 in its own text, hiding the normal score
        // and best-score texts.
        if (Reg.isInTryMode) {
            scoreText.gameObject.SetActive(false);
            bestScoreText.gameObject.SetActive(false);
            scoreLabelText.gameObject.SetActive(false);
            bestScoreLabelText.gameObject.SetActive(false);
            tryModeScoreText.gameObject.SetActive(true);
            tryModeScoreText.text = string.Format("{0}/100", score);
        } else {
            scoreText.gameObject.SetActive(true);
            bestScoreText.gameObject.SetActive(true);
            scoreLabelText.gameObject.SetActive(true);
            bestScoreLabelText.gameObject.SetActive(true);
            tryModeScoreText.gameObject.SetActive(false);
            scoreText.text = string.Format("{0}", score);
            // When no best score is stored, the current score, 0 here, is shown.
            bestScoreText.text = string.Format("{0}", CPlayerPrefs.GetInt("best_score", score));
        }

        totalTime = 0;
        correctCount = 0;

        remainingRounds = totalRounds;
        roundLevel = 1;
        UpdateHearts();
        maskImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    protected override void DidLoad() {
        levelInfo = levelLoader.GetNextLevel();
        RefreshLevel();

        AppHintRewardAd.NewModeReviveAd.LoadAd();
        AppHintRewardAd.NewModeRewardAd.LoadAd();
    }

    /// <summary>
    /// 更新关卡信息
    /// </summary>
    private void UpdateContent(FindLevelData.FindWordsLevel findWordsLevel) {
        // The shuffle picks a random word as the challenge. isSelectedWordExist is true when that
        // word is in the right answers, which decides what the yes and no buttons count as.
        CollectionHelper.Shuffle(findWordsLevel.answers.all);

        // 如果题目中包含该单词, 则为 IsExist
        // 反之!IsExist
        var challengeAnswer = findWordsLevel.answers.all[0];

        // 设置问题
        if (findWordsLevel.type == 1) {
            message.text = $"Is there a picture of <color=#b80000>{challengeAnswer.ToUpper()}</color>?";
            yesOrNo.SetActive(true);
            multiChoices.gameObject.SetActive(false);
        } else {
            message.text = "Select two words exist in the image.";
            yesOrNo.SetActive(false);
            multiChoices.gameObject.SetActive(true);
            multiChoices.SetWords(findWordsLevel.answers.right, findWordsLevel.answers.wrong, findWordsLevel.answers.answerImages);
        }

        isSelectedWordExist = Array.IndexOf(findWordsLevel.answers.right, challengeAnswer) != -1;

        image.gameObject.SetActive(true);
        message.gameObject.SetActive(true);

        image.sprite = CollectionHelper.Find(
            bgImageSprites, x => x.name == findWordsLevel.image);
        image.SetNativeSize();
        // Scales the native-size image by screen aspect against 1080 by 1920. Example: a 1080 wide
        // by 2340 high screen gives 2340 × 1080 / (1080 × 1920) ≈ 1.22, so the image grows by
        // about 22 percent.
        float scale = Screen.height * 1080f / (Screen.width * 1920f);
        image.rectTransform.sizeDelta = image.rectTransform.sizeDelta * scale;
    }

    private void OnUserSelectionFinish(bool isCorrect) {
        CheckAnswer(isCorrect);
    }

    /// <summary>
    /// Clears isAnswerChecked so the new round accepts an answer, and refills the progress bar.
    /// </summary>
    private void RefreshLevel(bool isRefreshLevelInfo = true) {
        isAnswerChecked = false;
        progressBar.value = 1;
        heartInProgressBar.SetAlpha(1);

        // The condition is true whenever a refresh is requested or no level has been loaded yet.
        if ((!isRefreshLevelInfo && levelInfo == null) || isRefreshLevelInfo) {
            levelInfo = levelLoader.GetNextLevel();
        }
        UpdateContent(levelInfo);

        // The first round is never timed and shows the challenge target animation only in try
        // mode; from round 2 the countdown starts.
        if (roundLevel > 1) {
            challengeTargetMask.SetActive(false);
        }
        else {
            if (Reg.isInTryMode) {
                challengeTargetMask.SetActive(true);
                var anim = challengeTargetMask.GetComponent<ChallengeTargetAnim>();
                anim.Play(0);
            }
            else {
                challengeTargetMask.SetActive(false);
            }
        }

        if(roundLevel > 1)
        {
            StartCountingDown();
        }
    }

    /// <summary>
    /// Stops the timer whatever the answer. A correct answer adds 10 points and counts toward
    /// correctCount. A wrong one takes a life, dims the progress-bar heart and spawns the
    /// lose-heart effect.
    /// </summary>
    protected virtual void OnRoundWillFinish(AppEvent<bool> evt) {
        frameTimer.Stop();

        if (evt.data) {
            int baseScore = 10;
            score += baseScore;
            if (Reg.isInTryMode) {
                tryModeScoreText.text = string.Format("{0}/100", score);
            } else {
                scoreText.text = string.Format("{0}", score);
            }
            correctCount++;
            NumberAnim.instance.Show(baseScore);
        }
        else {
            remainingRounds--;
            heartInProgressBar.SetAlpha(0.4f);
            Instantiate(loseHeartPrefab, heartInProgressBar.transform);
            UpdateHearts();
        }
    }

    /// <summary>
    /// correctCount was already raised by roundWillFinish. In try mode the 10th correct answer ends
    /// the game as a success and goes straight to the dialog without the game-over animation.
    /// Otherwise play goes on until no lives remain.
    /// </summary>
    protected virtual void OnRoundFinished(AppEvent<bool> evt) {
        if (Reg.isInTryMode) {
            roundLevel++;

            if (evt.data) {
                if (correctCount < 10) {
                    RefreshLevel();
                }else {
                    isSuccessTry = true;
                    ShowGameOverDialog();
                }
            }
            else if(remainingRounds > 0){
                RefreshLevel();
            }
            else {
                isSuccessTry = false;
                FinishGame();
            }
        } else {
            roundLevel++;

            if (evt.data) {
                RefreshLevel();
            }
            else if(remainingRounds > 0){
                RefreshLevel();
            }
            else {
                FinishGame();
            }
        }

    }
    /// <summary>
    /// Example: with 3 hearts and remainingRounds 2, hearts 0 and 1 are at full alpha and heart 2
    /// is at 0.4.
    /// </summary>
    private void UpdateHearts() {
        for (int i = 0; i < hearts.Length; i++) {
            if (i < remainingRounds) {
                hearts[i].SetAlpha(1);
            }
            else {
                hearts[i].SetAlpha(0.4f);
            }
        }
    }
    private void FinishGame() {
        ShowGameOver();
    }

    public void OnHomeClicked() {
        SoundHelper.Button();

        var dialogParam = new SnakePauseDialogParam("find_mode")
        {
            isInTryMode = Reg.isInTryMode,
            callback = () => { },
        };
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog,
            DialogShow.REPLACE_CURRENT, dialogParam);

        UserBehaviorUtil.TrackUserBehavior ("cl_find_mode", "pause", false);

        FirebaseAnalyticsUtil.recordUserBehavior ("Challenge_Play_pause");
    }

    /// <summary>
    /// The quit prompt is not shown while another dialog is showing.
    /// </summary>
    public void OnPauseClicked()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuitGame,
            DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, null);
    }

    /// <summary>
    /// Any opened dialog pauses the countdown.
    /// </summary>
    private void OnDialogOpened(AppEvent<Dialog.DialogType> evt)
    {
        if(null != frameTimer)
        {
            frameTimer.Pause();
        }
    }

    /// <summary>
    /// Resumes only if a countdown was running, so a dialog closing in an untimed first round or
    /// after a timeout does not restart the timer.
    /// </summary>
    private void OnDialogsCleared(AppEvent<Dialog.DialogType> evt)
    {
        if (countDownTime > 0 && null != frameTimer)
        {
            frameTimer.Resume();
        }
    }

    /// <summary>
    /// Example: roundLevel 7 falls in the below-10 tier, which gives 10 seconds, and 2 more are
    /// added for 12. duration keeps this total so the progress bar can show the remaining fraction.
    /// </summary>
    private void StartCountingDown() {
        if (roundLevel < 5) {
            countDownTime = 12;
        }
        else if (roundLevel < 10) {
            countDownTime = 10;
        }
        else if (roundLevel < 15) {
            countDownTime = 8;
        }
        else if(roundLevel < 20) {
            countDownTime = 6;
        }
        else if(roundLevel < 30) {
            countDownTime = 5;
        }
        else if(roundLevel < 50) {
            countDownTime = 4;
        }
        else {
            countDownTime = 3;
        }

        countDownTime += 2;

        duration = countDownTime;
        frameTimer.Play();
    }
    /// <summary>
    /// A timeout counts as a wrong answer. Both round events are dispatched right away, without
    /// ShowMark's animation.
    /// </summary>
    private void StopCountingDown() {
        countDownTime = 0;
        frameTimer.Stop();
        progressBar.value = 0;

        Reg.EventDispatcher.DispatchEventWith("roundWillFinish", false);
        Reg.EventDispatcher.DispatchEventWith("roundFinished", false);
    }

    /// <summary>
    /// Example: with duration 14, after 7 seconds countDownTime is 7 and the bar shows 0.5.
    /// totalTime grows only while time remains.
    /// </summary>
    private void OnTimeUpdated(float deltaTime, float frameTime) {
        countDownTime -= deltaTime;

        if (countDownTime <= 0) {
            StopCountingDown();
        }
        else {
            totalTime += deltaTime;

            progressBar.value = Mathf.Max(0, Mathf.Min(1, countDownTime / duration));
        }
    }

    /// <summary>
    /// The scale starts at Vector3.forward, so the text has zero width and height. It grows to
    /// 1.13, shrinks to 0.9, then settles at 1 over 0.67 seconds while the mask fades to 0.4 from
    /// time 0. After a 0.2 second pause the dialog opens.
    /// </summary>
    private void ShowGameOver() {
        // 重置
        gameOverText.transform.localScale = Vector3.forward;
        maskImage.SetAlpha(0);
        maskImage.gameObject.SetActive(true);

        // 动画
        gameOverTweener = DOTween.Sequence();
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 1.13f, 0.27f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one * 0.9f, 0.15f));
        gameOverTweener.Append(gameOverText.transform.DOScale(Vector3.one, 0.25f));
        gameOverTweener.Insert(0, maskImage.DOFade(0.4f, 0.25f));
        gameOverTweener.AppendInterval(0.2f);
        gameOverTweener.OnComplete(() => {
            ShowGameOverDialog();
        });

        gameOverTweener.Play();
    }

    /// <summary>
    /// Set only on try-mode outcomes, and read by the dialogs and the restart callback.
    /// </summary>
    private bool isSuccessTry = false;

    /// <summary>
    /// Try mode shows the finish dialog with a fixed diamond bonus, and its callback starts a new
    /// game. Otherwise, when the preference is false or unset, the continue dialog is shown; when
    /// it is true, the restart dialog is shown.
    /// </summary>
    public void ShowGameOverDialog() {

        maskImage.gameObject.SetActive(false);

        if (Reg.isInTryMode) {
            var dialogParam = new SnakeFinishDialogParam("find_mode")
            {
                isInTryMode = Reg.isInTryMode,
                isTrySucceed = isSuccessTry,
                score = score,
                bonusDiamonds = CalculateDiamondsBonus(),
                callback = () => { Load(); },
            };
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeFinishDialog,
                DialogShow.REPLACE_CURRENT,
                dialogParam);
        } else {
            bool doNotShowContinueDialog = !CPlayerPrefs.GetBool("is_emoji_show_continue", false);
            if (doNotShowContinueDialog) {
                ShowContinueDialog();
            } else {
                ShowRestartDialog();
            }
        }
    }

    /// <summary>
    /// SetBestScore runs before the dialog opens, so the dialog gets the stored best and the record
    /// flag. The callback reads isContinue from the same parameter object once the dialog has set
    /// it.
    /// </summary>
    public void ShowContinueDialog() {
        var dialogParam = new ModeContinueDialogParam {
            from = "find_mode",
            score = score,
            time = totalTime,
	        wordNum = correctCount,
            isTryMode = Reg.isInTryMode,
            isTrySuccess = isSuccessTry,
        };
        dialogParam.callback = () => {
            Continue(dialogParam);
        };
        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("find_mode", "continue", string.Format("{0}", correctCount));

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog,
            DialogShow.REPLACE_CURRENT,
            dialogParam);
    }

    /// <summary>
    /// Continuing keeps the score and restores lives; declining falls through to the restart
    /// dialog.
    /// </summary>
    private void Continue(ModeContinueDialogParam dialogParam) {
        if (dialogParam.isContinue) {
            ContinueLoad();
        }
        else {
            ShowRestartDialog();
        }
    }

    /// <summary>
    /// A successful try-mode run returns to the main scene, and any other case starts a new game
    /// through Load.
    /// </summary>
    public void ShowRestartDialog() {
        TimeLimitedRewardDialogParam dialogParam =
            new TimeLimitedRewardDialogParam {
                from = "find_mode",
                score = score,
                time = totalTime,
	            wordNum = correctCount,
                isTryMode = Reg.isInTryMode,
                isTrySuccess = isSuccessTry,
                callback = () => {
                            if(Reg.isInTryMode && isSuccessTry) {
                                SceneHelper.GotoMainScene(true);
                            }else{
                                Load();
                            }
                        }
            };

        SetBestScore(dialogParam);

        PlatformUtils.ReportEvent("find_mode", "finish", string.Format("{0}", correctCount));

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog,
            DialogShow.REPLACE_CURRENT,
            dialogParam);
    }

    void SetBestScore(TimeLimitedRewardDialogParam dialogParam)
    {
        // The -100 default makes any score, including 0, count as a new record when nothing is
        // stored. Example: stored 40 and score 50 saves 50 and sets isNewRecord.
        dialogParam.bestScore = CPlayerPrefs.GetInt("best_score", -100);
        if (score > dialogParam.bestScore) {
            CPlayerPrefs.SetInt("best_score", score);
            dialogParam.bestScore = score;
            dialogParam.isNewRecord = true;
        }
    }

    private int CalculateDiamondsBonus() {
        return 60;
    }

    /// <summary>
    /// Opens the pause dialog only when no dialog is already showing.
    /// </summary>
    public override void OnEscape()
    {
        // 返回键
        if (!MonoSingleton<DialogController>.Instance.IsDialogShowing()) {
            var dialogParam = new SnakePauseDialogParam("find_mode")
            {
                isInTryMode = Reg.isInTryMode,
                callback = () => { },
            };
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakePauseDialog,
                DialogShow.REPLACE_CURRENT, dialogParam);
        }
    }

    /// <summary>
    /// No is correct exactly when the challenge word is absent from the image.
    /// </summary>
    public void OnNegativeBtnClicked() {
        CheckAnswer(isSelectedWordExist == false);
        UserBehaviorUtil.TrackUserBehavior ("cl_find_mode", "no", false);
    }
    public void OnPositiveBtnClicked() {
        CheckAnswer(isSelectedWordExist == true);
        UserBehaviorUtil.TrackUserBehavior ("cl_find_mode", "yes", false);
    }

    private bool isSelectedWordExist;
    private bool isAnswerChecked;
    /// <summary>
    /// The guard accepts one answer per round, so a second tap or selection is ignored until
    /// RefreshLevel clears it.
    /// </summary>
    private void CheckAnswer(bool isAnswerMatched) {
        if (isAnswerChecked) {
            return;
        }
        isAnswerChecked = true;
        Reg.EventDispatcher.DispatchEventWith("roundWillFinish", isAnswerMatched);

        ShowMark(isAnswerMatched);
    }

    /// <summary>
    /// Clones the mark under the template's parent, fades it in over 0.1 seconds, holds it 1
    /// second, and fades it out over 0.1 seconds. Then it destroys the clone and dispatches
    /// roundFinished, so the next round loads about 1.2 seconds after the answer.
    /// </summary>
    private void ShowMark(bool isCorrect) {
        Image markImageTemplate = isCorrect ? correctMark : errorMark;
        var markImage = Instantiate(
            markImageTemplate, 
            markImageTemplate.transform.parent);
        markImage.gameObject.SetActive(true);
        markImage.SetAlpha(0);
        markImage.DOFade(1, 0.1f).OnComplete(() => {
            markImage.DOFade(0, 0.1f).SetDelay(1.0f).OnComplete(() => {
                Destroy(markImage.gameObject);
		        Reg.EventDispatcher.DispatchEventWith("roundFinished", isCorrect);
            });
        });

        if (isCorrect) {
            SoundHelper.Correct(1);

            FirebaseAnalyticsUtil.recordUserBehavior ("Challenge_Play_yes");

        } else {
            SoundHelper.Error();

            FirebaseAnalyticsUtil.recordUserBehavior ("Challenge_Play_no");
        }
    }
}
