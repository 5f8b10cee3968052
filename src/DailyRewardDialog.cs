/*
 * Shows a seven-day streak reward panel with a countdown to the next puzzle. On first show it
 * registers video-reward listeners, labels each day's reward, and restyles days up to the current
 * streak count with digit sprites. If the dialog parameter's ShowWin is set, it also grants
 * today's diamonds with a flying-diamond animation and offers a rewarded video worth 100 more.
 * Update runs the countdown from RewardsController's remaining time: on the continue button before
 * a win, in infoText after one. isInited guards setup, and Cleanup, called from DoClose or
 * OnDestroy, removes the listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Awake relies on this attribute so that GetComponent always finds a SpringAction.
/// </summary>
[RequireComponent(typeof(SpringAction))]
public class DailyRewardDialog : Dialog
{
	public CanvasGroup canvasGroup;
    /// <summary>
    /// Indexed by decimal digit (dayReward % 10), so it must hold ten sprites in the order 0 to 9.
    /// </summary>
    public Sprite[] numSpriteList;
    public Sprite activeBgSprite;
    public Sprite inactiveBgSprite;
    public Sprite activeDaySprite;
    public Sprite inactiveDaySprite;
    public Text continueText;
    public Button continueButton;
    public Text infoText;
    public GameObject numImagePrefab;
    public GameObject backButton;

    public GameObject diamondNumImage;
    public Text diamondNumText;
    public Text rewardText;
    public Button watchADButton; 
    public GameObject diamondWatchImage;
    public GameObject giftImage;

    /// <summary>
    /// Set to 100 only in WatchADRewardInit when an ad is ready; otherwise it stays 0 and
    /// OnVideoReward adds nothing.
    /// </summary>
    private int watchADRewardNum;
    /// <summary>
    /// True while RewardsController reported time left; Update clears it once the time runs out
    /// before a win.
    /// </summary>
    private bool shouldShowCountDown;
    /// <summary>
    /// Set by ShowWin; from then on Update shows the countdown in infoText instead of on the
    /// continue button.
    /// </summary>
    private bool isWin;
    /// <summary>
    /// When set, ShowWin grants double the day's reward and today's item shows its x2 marker.
    /// </summary>
    private bool isChristmasSale;
    private float remainingTime;
    private GameObject BgImage;
    /// <summary>
    /// Horizontal spacing, in local units, between neighbouring digit images.
    /// </summary>
    private const float iconDistance = 30;
    
    public RectTransform tipContainer;
    public GameObject tipPrefab;
    private Sequence tweener;
    private GameObject tip;

    /// <summary>
    /// Read in PanelInit for ShowWin, so the dialog must be shown with a DailyRewardDialogParam.
    /// </summary>
    DailyRewardDialogParam currentParam;
    bool isInited = false;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    /// <summary>
    /// Cleanup also runs here, so the listeners go away even when the dialog is destroyed without
    /// closing.
    /// </summary>
    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    /// <summary>
    /// Safe to call twice: the isInited check makes the second call from DoClose or OnDestroy do
    /// nothing.
    /// </summary>
    void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("bonusVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);
        }
    }

	protected override void OnShow()
    {
        base.OnShow();
        // Guards against registering listeners twice and granting the reward again if OnShow fires
        // again while open.
        if (!isInited)
        {
            isInited = true;
            currentParam = dialogParam as DailyRewardDialogParam;

            diamondNumImage.SetActive(false);

            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("bonusVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);

            BgImage = transform.Find("BgImage").gameObject;

            // Must follow the BgImage lookup, because PanelInit and ShowWin search for items under
            // it.
            PanelInit();

            // When the time is zero or less, there is no countdown and the continue label is set
            // once below.
            remainingTime = MonoSingleton<RewardsController>.Instance.GetRemainingTime();
            shouldShowCountDown = remainingTime > 0;

            backButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnBackButtonClick();
            });

            continueButton.onClick.AddListener(() =>
            {
                OnContinueButtonClick();
            });

            // With a countdown running, Update overwrites this label every frame until the time is
            // up.
            if (!shouldShowCountDown)
            {
                continueText.text = "Continue";
            }

            // Fades in from transparent over the base dialog duration while the spring grows from
            // 0.8 to 1.0.
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
            springAction.SetCurrentAndEndValue(0.8f, 1.0f);
            PlatformUtils.ReportEvent("daily_reward", "show", string.Empty);
            FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_finish_show");
        }
    }

    /// <summary>
    /// Runs two passes over the Item1–Item7 children. The first writes plain text labels for all
    /// seven days, with day 7 hidden as "???". The second restyles days 1 to the streak count as
    /// active and replaces their labels with centred digit images. It ends by granting the win, or
    /// by hiding the ad button.
    /// </summary>
    void PanelInit()
    {
        continueButton.gameObject.SetActive(true);
        isChristmasSale = false;
        List<SaleRecord> allSales = MonoSingleton<SaleController>.Instance.GetAllSaleRecords();
        if (allSales != null)
        {
            // Only the first record whose tag counts as a Christmas sale is taken; its open window
            // is then checked.
            var record = allSales.Find((x) => x.SkuInfo != null && MonoSingleton<SaleController>.Instance.IsChristmasSale(x.SkuInfo.Tag));
            // The window is open from OpenDateTime inclusive to CloseDateTime exclusive, in local
            // time.
            if (record != null && record.OpenDateTime <= DateTime.Now && record.CloseDateTime > DateTime.Now)
            {
                isChristmasSale = true;
                giftImage.SetActive(true);
            }
        }

        Transform bgTransform = BgImage.transform.Find("BackgroundImage");

        // The highlight loop looks up Item1 through Item{currentCount}, so an item must exist for
        // each day up to the count; zero or less highlights nothing.
        int currentCount = MonoSingleton<RewardsController>.Instance.GetContinuousReward();
        for (int i = 1; i <= 7; i++)
        {
            Transform item = bgTransform.transform.Find("Item" + i);
            GameObject numText = item.transform.Find("NumText").gameObject;
            // Uses the base value (useOriginData defaults to true), so labels never show the
            // doubled sale amount.
            int dayReward = GetCurrentDayReward(i);

            if (i < 7)
            {
                numText.GetComponent<Text>().text = dayReward.ToString();
            }
            else
            {
                numText.GetComponent<Text>().text = "???";
            }
        }

        for (int i = 1; i <= currentCount; i++)
        {
            Transform item = bgTransform.transform.Find("Item" + i);
            Image bgImage = item.transform.Find("BgImage").GetComponent<Image>();
            bgImage.sprite = activeBgSprite;
            Image dayImage = item.transform.Find("DayImage").GetComponent<Image>();
            dayImage.sprite = activeDaySprite;
            GameObject numText = item.transform.Find("NumText").gameObject;
            int dayReward = GetCurrentDayReward(i);

            // Only today's item, the last one highlighted, gets the x2 marker during a sale.
            if (i == currentCount && isChristmasSale)
            {
                item.transform.Find("x2Image").gameObject.SetActive(true);
            }

            if (i < 7)
            {
                numText.SetActive(false);
                Transform numImageTransform = item.transform.Find("NumImage");

                // Digits are collected most significant first: each remainder is inserted at the
                // front. For 120 the list becomes [1, 2, 0].
                List<Sprite> list = new List<Sprite>();
                // Zero needs its own case because the division loop would add no digit for it.
                if (dayReward == 0)
                {
                    list.Add(numSpriteList[0]);
                }
                else
                {
                    while (dayReward != 0)
                    {
                        list.Insert(0, numSpriteList[dayReward % 10]);
                        dayReward = dayReward / 10;
                    }
                }

                int index;
                // Odd digit count: the middle digit sits at x = 0, and the others go alternately
                // right and left, one iconDistance further out per pair.
                if (list.Count % 2 != 0)
                {
                    //单数
                    index = (list.Count - 1) / 2;
                    //最中间的一个特殊处理
                    GameObject go = Instantiate(numImagePrefab, numImageTransform);
                    go.GetComponent<Image>().sprite = list[index];
                    go.GetComponent<Image>().SetNativeSize();
                    go.transform.localPosition = Vector3.zero;

                    int direction = 1;
                    for (int j = 0; j < list.Count - 1; j++)
                    {
                        GameObject numImage = Instantiate(numImagePrefab, numImageTransform);
                        // For 120, index is 1: the middle 2 sits at 0, then j=0 places list[2]=0
                        // at +30, and j=1 places list[0]=1 at -30.
                        numImage.GetComponent<Image>().sprite = list[index + direction * (j / 2 + 1)];
                        numImage.GetComponent<Image>().SetNativeSize();
                        numImage.transform.localPosition = new Vector3(iconDistance * direction * (j / 2 + 1), 0);
                        direction = direction * -1;
                    }
                }
                else
                {
                    //双数
                    index = (list.Count - 2) / 2;
                    // Even digit count: the two middle digits sit at -15 and +15 and outer pairs
                    // step by iconDistance. index moves by j * direction, so for 80 it visits 0
                    // then 1, placing 8 at -15 and 0 at +15.
                    int direction = -1;
                    for (int j = 0; j < list.Count; j++)
                    {
                        index += j * direction;
                        GameObject go = Instantiate(numImagePrefab, numImageTransform);
                        go.GetComponent<Image>().sprite = list[index];
                        go.GetComponent<Image>().SetNativeSize();
                        // The first pair sits at ±15, and each later pair is one iconDistance
                        // further out. For four digits, index visits 1, 2, 0, 3 at -15, +15, -45,
                        // +45. Among days 1–6, only the two-digit rewards 80 and 90 reach this
                        // branch.
                        if (j <= 1)
                        {
                            go.transform.localPosition = new Vector3(15 * direction * (j / 2 + 1), 0);
                        }
                        else
                        {
                            go.transform.localPosition = new Vector3(15 * direction + iconDistance * direction * (j / 2), 0);
                        }
                        direction = direction * -1;
                    }
                }
            }
            else if (i == 7)
            {
                numText.GetComponent<Text>().text = dayReward.ToString();
            }
        }
        // Without a win there is no ad offer, so the continue button is widened and centred in the
        // freed space.
        if (currentParam.ShowWin)
            ShowWin();
        else
        {
            watchADButton.gameObject.SetActive(false);
            ResizeContinueButton();
        }
    }

    /// <summary>
    /// Fixed table for days 1–7; any other day yields 0. Passing false doubles the value during a
    /// Christmas sale, so day 4 gives 240 instead of 120.
    /// </summary>
    int GetCurrentDayReward(int day, bool useOriginData = true)
    {
        int dayReward = 0;
        switch (day)
        {
            case 1:
                {
                    dayReward = 80;
                    break;
                }
            case 2:
                {
                    dayReward = 90;
                    break;
                }
            case 3:
                {
                    dayReward = 100;
                    break;
                }
            case 4:
                {
                    dayReward = 120;
                    break;
                }
            case 5:
                {
                    dayReward = 160;
                    break;
                }
            case 6:
                {
                    dayReward = 200;
                    break;
                }
            case 7:
                {
                    dayReward = 400;
                    break;
                }
            default:
                break;
        }
        if (!useOriginData)
        {
            dayReward = isChristmasSale ? dayReward * 2 : dayReward;
        }

        return dayReward;
    }

    /// <summary>
    /// Before a win, counts down on the continue button and switches it to "Continue" at zero.
    /// After a win, shows the time in infoText and keeps decrementing it in a separate step.
    /// </summary>
    void Update()
    {
        if (shouldShowCountDown && !isWin)
        {
            if (remainingTime > 0)
            {
                remainingTime -= Time.deltaTime;
                // Whole hours mod 24, then minutes and seconds: 3725.4 seconds shows as 01:02:05.
                continueText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", (int)((remainingTime / 60 / 60) % 24), (int)((remainingTime / 60) % 60), (int)(remainingTime % 60));
            }
            else
            {
                shouldShowCountDown = false;
                continueText.text = "Continue";
            }
        }

        // The first block is skipped once isWin is set, so the continue label keeps the "Continue"
        // that ShowWin wrote.
        if (isWin)
        {
            if (remainingTime > 0)
            {
                infoText.text = String.Format("Next puzzle begins in {0:D2}:{1:D2}:{2:D2}", (int)((remainingTime / 60 / 60) % 24), (int)((remainingTime / 60) % 60), (int)(remainingTime % 60));
            }
            else
            {
                infoText.text = string.Empty;
            }
        }
        // Decrements after display, so the first frame after a win shows the unreduced time.
        if (isWin && remainingTime > 0)
        {
            remainingTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Grants the streak day's diamonds (doubled during a sale) and animates a copy of that day's
    /// diamond flying off, then counts the balance label up.
    /// </summary>
    void ShowWin()
    {
        isWin = true;
        diamondNumImage.SetActive(true);
        // The label is set to the balance before the grant, because ChangeDiamondAnim parses it as
        // the starting value of its count-up.
        diamondNumText.text = CurrencyController.GetBalance().ToString();
        continueText.text = "Continue";

        int currentCount = MonoSingleton<RewardsController>.Instance.GetContinuousReward();
        int dayReward = GetCurrentDayReward(currentCount, false);
        CurrencyController.ChangeBalanceBy(dayReward);
        ReportHelper.BalanceChange("daily_reward", dayReward);

        GameObject diamond = BgImage.transform.Find("BackgroundImage/Item" + currentCount + "/DiamondImage").gameObject;
        // The clone is reparented to BgImage with its world position kept, so it starts exactly
        // over the day's diamond.
        GameObject add = Instantiate(diamond, diamond.transform.parent);
        add.transform.localPosition = diamond.transform.localPosition;
        add.transform.SetParent(BgImage.transform);

        // A zero-length scale tween on the dialog serves only as a 0.8-second timer for the
        // collect sound.
        gameObject.transform.DOScaleX(1, 0).SetDelay(0.8f).OnComplete(() =>
        {
            SoundHelper.PlaySound("DiamandCollect");
        });

        // After a 0.5-second delay and a 1-second flight to (127, 875) in BgImage space, it counts
        // the balance up and removes the clone.
        add.transform.DOLocalMove(new Vector3(127, 875), 1.0f).SetDelay(0.5f).OnComplete(() =>
        {
            ChangeDiamondAnim();
            Destroy(add);
        });

        WatchADRewardInit();
    }

    /// <summary>
    /// Offers the video when either the bonus ad or the supply ad is ready. Otherwise it hides the
    /// button and asks the supply ad to load for later.
    /// </summary>
    void WatchADRewardInit()
    {
        if (AppHintRewardAd.BonusAd.IsLoadedWhenShow() || AppHintRewardAd.SupplyAd.IsLoaded())
        {
            watchADRewardNum = 100;
            rewardText.text = "+ " + watchADRewardNum.ToString();
            watchADButton.gameObject.SetActive(true);
            watchADButton.onClick.AddListener(OnWatchClick);
            PlatformUtils.ReportEvent("daily_reward", "show_ad", string.Empty);
        }
        else
        {
            watchADButton.gameObject.SetActive(false);
            ResizeContinueButton();
            AppHintRewardAd.SupplyAd.LoadAd();
        }
    }

    public void OnBackButtonClick()
    {
        SoundHelper.Button();
        SceneHelper.GotoHomeScene(true);
        FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_finish_home");
    }

    public void OnEscapeButtonClick()
    {
        SceneHelper.GotoHomeScene(true);
    }

    /// <summary>
    /// Three cases. After a win with time left, it goes to the current regular level. When the
    /// countdown is over, it goes to the next available daily level. Before a win with time left,
    /// it only records the click and leaves the dialog open.
    /// </summary>
    public void OnContinueButtonClick()
    {
        if (shouldShowCountDown && isWin)
        {
            SoundHelper.Button();
            MonoSingleton<LevelController>.Instance.TryUpdateLevels(false);
            MonoSingleton<LevelController>.Instance.GotoCurrentLevel();
            Close();
        }
        else if (!shouldShowCountDown)
        {
            SoundHelper.Button();
            MonoSingleton<DailyController>.Instance.GotoCurrentAvailableLevel();
            Close();
        }
        FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_finish_continue");
    }

    /// <summary>
    /// Counts the balance label from its shown value up to the real balance over 0.3 seconds.
    /// Nothing happens if they already match.
    /// </summary>
    void ChangeDiamondAnim()
    {
        int newDiamond = CurrencyController.GetBalance();
        // The label must hold plain integer text, which ShowWin ensures before any count-up
        // starts.
        int oldDiamond = int.Parse(diamondNumText.text);
        if (oldDiamond != newDiamond)
        {
            DOTween.To(() => oldDiamond, (x) =>
            {
                oldDiamond = x;
                diamondNumText.text = oldDiamond.ToString();
            }, newDiamond, 0.3f);
        }
    }

    /// <summary>
    /// Both events route here; only the payloads "daily_reward" and "supply", the scene names
    /// OnWatchClick passes, grant watchADRewardNum diamonds.
    /// </summary>
    void OnVideoReward(AppEvent<string> evt)
    {
        if (evt.data == "daily_reward" || evt.data == "supply")
        {
            CurrencyController.ChangeBalanceBy(watchADRewardNum);
            ReportHelper.BalanceChange("daily_reward_ad", watchADRewardNum);

            GameObject watchDiamond = diamondWatchImage;
            GameObject add = Instantiate(watchDiamond, watchDiamond.transform.parent);
            add.transform.localPosition = watchDiamond.transform.localPosition;
            add.transform.SetParent(BgImage.transform);

            // A zero-length tween used as a 0.3-second timer for the collect sound.
            gameObject.transform.DOScaleX(1, 0).SetDelay(0.3f).OnComplete(() =>
            {
                SoundHelper.PlaySound("DiamandCollect");
            });
            add.transform.DOLocalMove(new Vector3(127, 875), 1.0f).OnComplete(() =>
            {
                ChangeDiamondAnim();
                Destroy(add);
            });
            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    public void OnWatchClick()
    {
        watchADButton.gameObject.SetActive(false);
        ResizeContinueButton();
        // Uses the same readiness order as WatchADRewardInit, preferring the bonus ad whenever it
        // is ready.
        string scene = AppHintRewardAd.BonusAd.IsLoadedWhenShow() ? "daily_reward" : "supply";
        MonoSingleton<VideoController>.Instance.TryLookVideo(scene);
        PlatformUtils.ReportEvent("daily_reward", "watch_ad", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_finish_reward_click");
    }

    /// <summary>
    /// Centres the continue button horizontally, keeping its height position, and sets its width to
    /// 490 to fill the space a hidden ad button leaves.
    /// </summary>
    void ResizeContinueButton()
    {
        RectTransform rect = continueButton.GetComponent<RectTransform>();
        Vector2 rectPos = rect.anchoredPosition;
        rect.anchoredPosition = new Vector2(0, rectPos.y);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 490);
    }

    /// <summary>
    /// The tip fades in over 0.2 seconds, holds for 2, fades out over 0.5, and is then destroyed,
    /// about 2.7 seconds in all.
    /// </summary>
    public void ShowTip(string message)
    {
        tip = Instantiate(tipPrefab);
        tip.transform.SetParent(tipContainer, false);
        tip.GetComponentInChildren<Text>().text = message;
        tweener = DOTween.Sequence();
        CanvasGroup tipCanvas = tip.GetComponent<CanvasGroup>();
        tipCanvas.alpha = 0F;
        tweener.Append(tipCanvas.DOFade(1F, 0.2F));
        tweener.Append(tipCanvas.DOFade(0F, 0.5F).SetDelay(2.0F));
        tweener.OnComplete(() =>
        {
            Destroy(tip);
            this.tip = null;
        });
    }

	/// <summary>
	/// Listeners are removed before the base close runs.
	/// </summary>
	protected override void DoClose()
	{
        Cleanup();
		base.DoClose();
	}
}
