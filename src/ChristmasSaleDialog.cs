/*
 * Displays a limited-time sale from a LimitedSaleDialogParam: the pack price, the original price,
 * the diamond count and a ticking countdown. Awake wires the countdown tick and a
 * "paymentSuccessed" listener. OnShow reads the param, fills the labels through SetInfo, and
 * starts the fade and spring scale. A successful payment for a sale SKU closes the dialog, and the
 * buy button passes the pack to PaymentController. Cleanup stops the countdown and removes the
 * listener.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Sprites;

public class ChristmasSaleDialog : Dialog 
{
    public GameObject mainPanel;
    public CanvasGroup canvasGroup;
    public Text originalPriceText;
    public Text priceText;
    public Text diamondText;
    public Text timeText;
    public Text timeDailyText;
    public Text descriptionText;
    public Button playButton;
    public Sprite offSprite;
    public CountDown countDown;

    /// <summary>
    /// Set in OnShow from dialogParam; OnBuyButtonClick reads its SkuInfo, so clicks assume OnShow
    /// has run.
    /// </summary>
    private LimitedSaleDialogParam currentParam;
    /// <summary>
    /// Makes Cleanup run once, even though both DoClose and OnDestroy call it.
    /// </summary>
    private bool isCleaned;

    private void Awake()
    {
        springAction = transform.GetComponent<SpringAction>();
        countDown.OnTick = OnCountDown;
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
    }

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        currentParam = dialogParam as LimitedSaleDialogParam;
        PlatformUtils.ReportEvent("shop_sale", "show_sale", "christmas");
        SetInfo(currentParam.SkuInfo, currentParam.Time);
        descriptionText.text = string.IsNullOrEmpty(currentParam.Description) ? string.Empty : currentParam.Description;
        
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        
        springAction.OnUpdate = OnTweenCallback;
        // The spring runs from 0.8 to 1.0, and OnTweenCallback copies each value to the panel's x
        // and y scale, so the panel grows in from 80% size.
        springAction.SetCurrentAndEndValue(0.8f, 1.0f, true);
        // When rewards are inactive, the play button only gets offSprite; OnPlayButtonClick checks
        // the same condition and does nothing in that case.
        if (!MonoSingleton<RewardsController>.Instance.IsActive())
        {
            playButton.image.sprite = offSprite;
        }
    }

    private void OnTweenCallback(Spring spring)
    {
        float cs = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(cs, cs, 1f);
    }
    
    public void SetInfo(SkuInfo info, double time)
    {
        // Uses the store-formatted price when there is one; an empty result falls back to the
        // numeric price, so 4.99 becomes "$4.99".
        string price = PlatformUtils.GetSkuPrice(info.Pack);
        if (string.IsNullOrEmpty(price))
        {
            priceText.text = string.Format("${0:F2}", info.Price);
        }
        else
        {
            priceText.text = price;
        }
        price = PlatformUtils.GetSkuPrice(info.OriginalPack);
        if (string.IsNullOrEmpty(price))
        {
            originalPriceText.text = string.Format("${0:F2}", info.OriginalPrice);
        }
        else
        {
            originalPriceText.text = price;
        }
        diamondText.text = string.Format("{0}", info.Diamond);
        countDown.StartCountDown(time, true);
    }

    private void OnCountDown(double time)
    {
        // Negative remaining time is clamped, so the labels stop at zero; both labels get the same
        // formatted text.
        if (time < 0)
        {
            time = 0;
        }
        
        string text = DateTimeUtil.FormatTime(time);
        timeText.text = text;
        timeDailyText.text = text;
    }

    private void OnPaymentSuccessed(AppEvent<string> evt)
    {
        if (MonoSingleton<PaymentController>.Instance.IsSaleSku(evt.data))
        {
            Close();
        }
    }
    
    public void OnBuyButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("shop_sale", "click_sku", currentParam.SkuInfo.Pack);
        MonoSingleton<PaymentController>.Instance.GotoPayment(currentParam.SkuInfo.Pack, "shop_sale");
    }

    public void OnPlayButtonClick()
    {
        if (MonoSingleton<RewardsController>.Instance.IsActive())
        {
            SoundHelper.Button();
            PlatformUtils.ReportEvent("shop_sale", "click_daily", string.Empty);
            Close();
            // Loads the daily challenge scene only when no DailyChallengeController instance
            // exists yet.
            if(null == Activities.DailyChallenge.DailyChallengeController.Instance)
            {
                SceneHelper.GotoDailyChallengeScene(true);
            }
        }
    }
    
    public void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
    
    private void Cleanup()
    {
        if (isCleaned)
        {
            return;
        }
        isCleaned = true;
        countDown.StopCountDown();
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
    }

}
