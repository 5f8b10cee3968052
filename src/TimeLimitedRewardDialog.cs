/*
 * Shows the end-of-round result dialog for a timed mode. It fills in the score, time, word-count
 * and best-score texts, credits score / 10 diamonds (capped at 120) and animates the gain. OnShow
 * sets up once until Cleanup runs: it subscribes to three reward-video events, builds the try-mode
 * or normal layout, then grants the reward. The watch-ad button offers a second grant of the same
 * amount, which OnVideoReward credits when the video pays out. Cleanup runs from both DoClose and
 * OnDestroy and resets isInited, so a later show sets everything up again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake fetches the SpringAction, and OnShow uses it to drive the entrance scale from 0.8 to 1.
/// </summary>
[RequireComponent(typeof(SpringAction))]
public class TimeLimitedRewardDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public CoinGroup coinGroup;
    public GameObject diamondImage;
    public GameObject gameoverImage;
    public GameObject newRecordImage;
    public Button backButton;
    public Button restartButton;
    public Button watchADButton;
    public Image watchAdLoading;
    public Image watchAdDiamodFlag;
    public Text watchAdDiamodNum;

    public Text scoreNumText;
    public Text timeNumText;
    public Text wordsNumText;
    public Text bestNumText;
    public Text bestTextTitle;
    /// <summary>
    /// Letter objects of the new-record banner, which PlayWordAnim bounces one after another in
    /// list order.
    /// </summary>
    public List<GameObject> word = new List<GameObject>();

    /// <summary>
    /// Diamonds earned this round: score / 10 with integer division, capped at 120. For example,
    /// score 1234 gives 123, which is clamped to 120, and score 9 gives 0. Init or initTryMode sets
    /// it before initDiamondBalance and checkAdButton read it.
    /// </summary>
    private int rewardNum;
    private CreateNumImageUtils createNumImageUtils;
    private const float iconDistance = 30f;

    public Text tryChallengeResTitle;
    public Text leftButtonText;
    public Button rightSingleTextButton;

    private TimeLimitedRewardDialogParam currentParam;

    private Sequence tweener;
    /// <summary>
    /// Guards OnShow and Cleanup, so subscriptions and the reward grant happen once between a show
    /// and the next close or destroy.
    /// </summary>
    bool isInited;
    /// <summary>
    /// Set when checkAdButton found no loaded ad; OnVideoLoaded only updates the button while this
    /// is true.
    /// </summary>
    private bool shownWatchADLoading;

    private bool hasReward = false;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
        createNumImageUtils = GetComponent<CreateNumImageUtils>();
    }


    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    /// <summary>
    /// Does work only while isInited is true, so DoClose followed by OnDestroy unsubscribes just
    /// once.
    /// </summary>
    private void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            tweener.Kill(false);
            tweener = null;
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("newModeRewardVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeRewardVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeRewardVideoClosed", OnVideoClosed);
        }
    }

    protected override void OnShow()
    {
        if (!isInited)
        {
            // Set first, so the setup below runs at most once until Cleanup clears it.
            isInited = true;
            base.OnShow();
            // Every handler below reads currentParam, so the dialog must be given a
            // TimeLimitedRewardDialogParam.
            currentParam = dialogParam as TimeLimitedRewardDialogParam;

            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("newModeRewardVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeRewardVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeRewardVideoClosed", OnVideoClosed);

            // Cleared because Init and initTryMode each add their own restart handler; without
            // this, a reshown dialog would stack listeners.
            restartButton.onClick.RemoveAllListeners();
            if (currentParam.isTryMode)
            {
                initTryMode(currentParam.score, currentParam.time, currentParam.wordNum, currentParam.bestScore, currentParam.isNewRecord);
            }
            else
            {
                Init(currentParam.score, currentParam.time, currentParam.wordNum, currentParam.bestScore, currentParam.isNewRecord);
            }

            // Must come after Init or initTryMode, because it reads the rewardNum they compute.
            initDiamondBalance();

            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() => { OnBackButtonClick(); });

            // The fade and the spring scale together form the entrance animation.
            this.canvasGroup.alpha = 0;
            this.canvasGroup.DOFade(1, duration);

            this.springAction.SetCurrentAndEndValue(0.8f, 1, true);

            PlatformUtils.ReportEvent("time_reward", "show", currentParam.from);
            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_finish_show");
        }
    }

    /// <summary>
    /// Try-challenge layout. The best-score slot shows a fixed goal of 100, and bestScore and
    /// isNewRecord are not used. On success the left button reads Continue and the ad-doubling
    /// button is offered. On failure a single right button restarts through OnRestartButtonClick.
    /// The left button always goes to the main scene.
    /// </summary>
    private void initTryMode(int score, double time, int wordNum, int bestScore, bool isNewRecord)
    {
        rewardNum = score / 10;
        rewardNum = rewardNum > 120 ? 120 : rewardNum;
        scoreNumText.text = score.ToString();
        timeNumText.text = DateTimeUtil.FormatStandardTime(time);
        wordsNumText.text = wordNum.ToString();

        bestNumText.text = "100";
        bestTextTitle.text = "CHALLENGE GOAL";

        createNumImageUtils.NumImageInit(50f, rewardNum);

        gameoverImage.SetActive(false);
        tryChallengeResTitle.gameObject.SetActive(true);
        if (currentParam.isTrySuccess)
        {
            tryChallengeResTitle.text = "Challenge Success";
            leftButtonText.text = "Continue";

            watchADButton.gameObject.SetActive(true);
            rightSingleTextButton.gameObject.SetActive(false);

            // Only the success branch calls checkAdButton, so after a failure the ad button stays
            // hidden even when rewardNum is above zero.
            checkAdButton();
        }
        else
        {
            tryChallengeResTitle.text = "Challenge Failed";
            leftButtonText.text = "Give Up";

            watchADButton.gameObject.SetActive(false);
            rightSingleTextButton.gameObject.SetActive(true);

            rightSingleTextButton.onClick.RemoveAllListeners();
            rightSingleTextButton.onClick.AddListener(() => { OnRestartButtonClick(); });
        }


        restartButton.onClick.AddListener(() => { SceneHelper.GotoMainScene(true); });
    }

    /// <summary>
    /// Normal end-of-round layout: restart goes through OnRestartButtonClick and the best score is
    /// shown as given. A new record plays the bouncing-letter animation and shows the new-record
    /// image; otherwise the game-over image appears.
    /// </summary>
    private void Init(int score, double time, int wordNum, int bestScore, bool isNewRecord)
    {
        restartButton.onClick.AddListener(() => { OnRestartButtonClick(); });

        tryChallengeResTitle.gameObject.SetActive(false);

        watchADButton.gameObject.SetActive(true);
        rightSingleTextButton.gameObject.SetActive(false);

        rewardNum = score / 10;
        rewardNum = rewardNum > 120 ? 120 : rewardNum;

        scoreNumText.text = score.ToString();
        timeNumText.text = DateTimeUtil.FormatStandardTime(time);
        wordsNumText.text = wordNum.ToString();
        bestNumText.text = bestScore.ToString();
        if (isNewRecord)
        {
            StartCoroutine(PlayWordAnim());
            newRecordImage.SetActive(true);
        }
        else
        {
            gameoverImage.SetActive(true);
        }

        createNumImageUtils.NumImageInit(50f, rewardNum);
        restartButton.gameObject.SetActive(true);
        checkAdButton();
        PlatformUtils.ReportEvent(currentParam.from, "win", rewardNum.ToString());
    }

    /// <summary>
    /// Shows the balance as it stands before crediting, without animation. It then credits
    /// rewardNum, and PlayRewardAnim rolls the counter up to the new balance once the flying
    /// diamond lands. With a zero reward nothing is credited or animated.
    /// </summary>
    private void initDiamondBalance()
    {
        coinGroup.gameObject.SetActive(true);
        coinGroup.SetAmount(CurrencyController.GetBalance(), false);

        if (rewardNum > 0)
        {
            CurrencyController.ChangeBalanceBy(rewardNum, true);

            ReportHelper.BalanceChange("time_reward", rewardNum);

            PlayRewardAnim();
        }
    }

    /// <summary>
    /// When there is a reward, the doubling button is shown. If an ad is ready, the button displays
    /// rewardNum * 2 (for example 45 becomes 90) and is enabled. Otherwise it shows a spinner, is
    /// disabled, sets shownWatchADLoading and requests a load, so that OnVideoLoaded can enable it
    /// later. With no reward, the button is hidden and restart widens to fill the row.
    /// </summary>
    private void checkAdButton()
    {
        if (rewardNum > 0)
        {
            watchADButton.gameObject.SetActive(true);
            if (AppHintRewardAd.NewModeRewardAd.IsLoadedWhenShow())
            {
                watchAdLoading.gameObject.SetActive(false);
                watchAdDiamodFlag.gameObject.SetActive(true);
                watchAdDiamodNum.text = (rewardNum * 2).ToString();
                watchADButton.interactable = true;

                PlatformUtils.ReportEvent("time_reward", "show_ad", currentParam.from);
            }
            else
            {
                watchAdLoading.gameObject.SetActive(true);
                watchAdDiamodFlag.gameObject.SetActive(false);
                watchAdDiamodNum.text = string.Empty;
                watchADButton.interactable = false;
                shownWatchADLoading = true;
                AppHintRewardAd.NewModeRewardAd.LoadAd();
            }
        }
        else
        {
            watchADButton.gameObject.SetActive(false);
            resizeContinueButton();
        }
    }


    /// <summary>
    /// Centers restart horizontally and sets its width to 490, for when it is the only button in
    /// the row.
    /// </summary>
    private void resizeContinueButton()
    {
        RectTransform rect = restartButton.GetComponent<RectTransform>();
        Vector2 nowPos = rect.anchoredPosition;
        rect.anchoredPosition = new Vector2(0, nowPos.y);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 490);
    }

    /// <summary>
    /// Staggers each letter's start: 0.04 s before each one, but 0.08 s before index 3. Each letter
    /// then loops forever: up 15 units in 0.08 s, back down in 0.08 s, then a 2 s pause.
    /// </summary>
    private IEnumerator PlayWordAnim()
    {
        for (int i = 0; i < word.Count; i++)
        {
            if (i == 3)
            {
                yield return new WaitForSeconds(0.08f);
            }
            else
            {
                yield return new WaitForSeconds(0.04f);
            }

            float currentPos = word[i].transform.localPosition.y;
            Sequence seq = DOTween.Sequence();
            seq.Append(word[i].transform.DOLocalMoveY(currentPos + 15, 0.08f));
            seq.Append(word[i].transform.DOLocalMoveY(currentPos, 0.08f));
            seq.AppendInterval(2);
            seq.SetLoops(-1);
            seq.Play();
        }
    }

    private void PlayRewardAnim()
    {
        // The clone starts at the dialog's origin and is then reparented to diamondImage with its
        // world position kept. Its local position becomes the offset from diamondImage, so moving
        // it to local zero flies it onto diamondImage.
        GameObject animObj = Instantiate(diamondImage, transform);
        animObj.transform.localPosition = Vector3.zero;
        animObj.transform.SetParent(diamondImage.transform);

        // Once the flight of duration * 3 ends, the counter tweens to the current balance over 0.3
        // s. The zero-length DOScaleZ, delayed 0.3 s, acts as a timer that destroys the clone
        // after the count finishes.
        animObj.transform.DOLocalMove(new Vector3(0, 0), duration * 3f).OnComplete(() =>
        {
            coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);

            animObj.transform.DOScaleZ(1, 0).SetDelay(0.3f).OnComplete(() =>
            {
                Destroy(animObj);
            });
        });

        SoundHelper.PlaySound("DiamandCollect");
    }

    private void OnBackButtonClick()
    {
        SoundHelper.Button();

        SceneHelper.GotoHomeScene(true);

        UserBehaviorUtil.TrackUserBehavior("cl_clear", "back_home", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_finish_home");
    }

    private void OnEscapeButtonClick()
    {
        SceneHelper.GotoHomeScene(true);
    }

    /// <summary>
    /// Closes first, then invokes the callback and clears it, so a repeat click does not invoke it
    /// again. For the mole, nail and tooth modes it also stores false under that mode's continue
    /// key and saves; any other source writes nothing. It then requests the reward ad for the next
    /// round.
    /// </summary>
    private void OnRestartButtonClick()
    {
        SoundHelper.Button();

        Close();

        if (currentParam.callback != null)
        {
            currentParam.callback();
            currentParam.callback = null;

            string continueKey = null;
            if (!string.IsNullOrEmpty(currentParam.from))
            {
                if (currentParam.from.Equals("mole_mode"))
                {
                    continueKey = "is_mole_show_continue";
                }
                else if (currentParam.from.Equals("nail_mode"))
                {
                    continueKey = "is_nail_show_continue";
                }
                else if (currentParam.from.Equals("tooth_mode"))
                {
                    continueKey = "is_tooth_show_continue";
                }
            }

            if (!string.IsNullOrEmpty(continueKey))
            {
                CPlayerPrefs.SetBool(continueKey, false);
                CPlayerPrefs.Save();
            }
        }

        AppHintRewardAd.NewModeRewardAd.LoadAd();

        PlatformUtils.ReportEvent(currentParam.from, "restart", rewardNum.ToString());

        UserBehaviorUtil.TrackUserBehavior("cl_clear", "restart", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_finish_restart");
    }

    /// <summary>
    /// Hides the ad button and centers restart by local position before requesting the
    /// "new_mode_reward" video; the bonus itself arrives in OnVideoReward.
    /// </summary>
    public void OnWatchButtonClick()
    {
        watchADButton.gameObject.SetActive(false);
        restartButton.transform.localPosition = new Vector3(0, restartButton.transform.localPosition.y);
        
        VideoController.Instance.TryLookVideo("new_mode_reward");
        PlatformUtils.ReportEvent("time_reward", "watch_ad", currentParam.from);

        UserBehaviorUtil.TrackUserBehavior("cl_clear", "watch_video", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_finish_double");
    }


    /// <summary>
    /// Acts only for "new_mode_reward" and credits rewardNum a second time, so together with
    /// initDiamondBalance the round pays rewardNum * 2. The fly-in animation repeats the steps of
    /// PlayRewardAnim.
    /// </summary>
    private void OnVideoReward(AppEvent<string> evt)
    {
        if (evt.data == "new_mode_reward")
        {
            CurrencyController.ChangeBalanceBy(rewardNum, true);
            ReportHelper.BalanceChange("time_reward_ad", rewardNum);

            GameObject animObj = Instantiate(diamondImage, transform);
            animObj.transform.localPosition = Vector3.zero;
            animObj.transform.SetParent(diamondImage.transform);
            animObj.transform.DOLocalMove(new Vector3(0, 0), duration * 3).OnComplete(() =>
            {
                coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);

                animObj.transform.DOScaleZ(1, 0).SetDelay(0.3f).OnComplete(() =>
                {
                    Destroy(animObj);
                });
            });

            SoundHelper.PlaySound("DiamandCollect");

            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    /// <summary>
    /// Hides the ad button and gives restart the same centering and 490 width as
    /// resizeContinueButton; the extra credit runs only while hasReward is true.
    /// </summary>
    private void OnVideoClosed(AppEvent evt)
    {
        if (hasReward)
        {
            CurrencyController.ChangeBalanceBy(rewardNum, true);
            PlayRewardAnim();
        }

        watchADButton.gameObject.SetActive(false);
        RectTransform rect = restartButton.GetComponent<RectTransform>();
        Vector2 nowPos = rect.anchoredPosition;
        rect.anchoredPosition = new Vector2(0, nowPos.y);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 490);

    }

    private void OnVideoLoaded(AppEvent evt)
    {
        // Acts only when checkAdButton left the button in its loading state.
        if (shownWatchADLoading)
        {
            watchADButton.gameObject.SetActive(true);
            watchAdLoading.gameObject.SetActive(false);
            watchAdDiamodFlag.gameObject.SetActive(true);
            // The doubled total, as checkAdButton shows it.
            watchAdDiamodNum.text = (rewardNum * 2).ToString();
            watchADButton.interactable = true;
        }
    }

    /// <summary>
    /// Unsubscribes on close as well, so a closed dialog stops reacting to video events.
    /// </summary>
    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
}
