/*
 * Shows a VIP subscription offer. On first show it fills in the price and terms text, wires the
 * pay and close buttons, fades the panel in, and starts the particle and light-rotation effects.
 * Every show also subscribes to the payment success and failure events and reports analytics
 * tagged with the source from the dialog parameter. A successful purchase of the VIP card SKU
 * closes the dialog. Closing or destroying it runs Cleanup, which clears the button listeners,
 * destroys the particle systems and stops the rotations. The isInited flag gates both setup and
 * teardown, so setup runs again only after a close.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class VIPDialog : Dialog
{
    [SerializeField()]
    Text privacyText;

    [SerializeField()]
    Text priceText;

    [SerializeField()]
    Button closeButton;

    [SerializeField()]
    Button payButton;

    [SerializeField()]
    private ParticleSystem system1;
    [SerializeField()]
    private ParticleSystem system2;
    [SerializeField()]
    private RotateAnimate light1RotateAnim;
    [SerializeField()]
    private RotateAnimate light2RotateAnim;
    [SerializeField()]
    CanvasGroup canvasGroup;

    /// <summary>
    /// Set by the one-time setup in OnShow and reset by Cleanup, so the next show after a close
    /// rebuilds the dialog.
    /// </summary>
    bool isInited = false;
    /// <summary>
    /// Null when dialogParam is not a VIPDialogParam, and every report then sends an empty source.
    /// </summary>
    VIPDialogParam currentParam;
    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
        // These removals mirror the subscriptions made in OnShow.
        Reg.EventDispatcher.RemoveEventListener<AppEvent<String>>("paymentSuccessed", OnPaySuccess);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("paymentFailed", OnPayFailure);
    }
    void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            closeButton.onClick.RemoveAllListeners();
            payButton.onClick.RemoveAllListeners();

            if (system1)
            {
                Destroy(system1);
            }

            if (system2)
            {
                Destroy(system2);
            }

            if (light1RotateAnim)
            {
                light1RotateAnim.Stop();
            }

            if (light2RotateAnim)
            {
                light2RotateAnim.Stop();
            }
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (!isInited)
        {
            isInited = true;
            SoundHelper.Open();
            currentParam = dialogParam as VIPDialogParam;
            // Clearing first stops a button from firing a handler twice when listeners remain from
            // an earlier setup.
            closeButton.onClick.RemoveAllListeners();
            payButton.onClick.RemoveAllListeners();
            string price = PlatformUtils.GetSkuPrice(PaymentController.GetVIPCardSku());
            // The fallback price is used only when the platform lookup returns null or an empty
            // string.
            if (String.IsNullOrEmpty(price))
            {
                price = "$2.99";
            }
            priceText.text = string.Format("3-day free trial, then {0} per week", price);
            SetPrivacyText();
            payButton.onClick.AddListener(OnPayButtonClicked);
            closeButton.onClick.AddListener(OnCloseButtonClicked);

            // Starting from alpha 0 and tweening to 1 over the inherited duration produces the
            // fade-in.
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
            StartAnim();
        }

        // These subscriptions sit outside the isInited block, so they are made on every show and
        // not only the first.
        Reg.EventDispatcher.AddEventListener<AppEvent<String>>("paymentSuccessed", OnPaySuccess);
        Reg.EventDispatcher.AddEventListener<AppEvent>("paymentFailed", OnPayFailure);
        PlatformUtils.ReportRealTimeEvent("vip", "show", currentParam != null ? currentParam.Source : string.Empty);
        // Stored globally because RecordFireBaseLog reads Reg.vipSource to tag every event it
        // sends, including vip_show on the next line.
        Reg.vipSource = currentParam != null ? currentParam.Source : string.Empty;
        RecordFireBaseLog("vip_show");

        FirebaseAnalyticsUtil.recordUserBehavior("VIP_show");
    }

    void SetPrivacyText()
    {
        privacyText.text = @"VIP Membership offers a weekly subscription, After buying this subscription, you will unlock following features: +300 Diamonds every day and remove pop-up ads.This is an Auto-renewable subscription. Payment is charged to Google account after confirmation. The subscription is renewed unless you turn it off 24h before the period ends. Your account will be charged for renewal as well. You can turn if off in you account settings. For more information. Check the links below: <b>Privacy Policy</b> and <b>Terms of use</b>.";
    }


    void StartAnim()
    {
        if (system1)
        {
            system1.Play();
        }

        if (system2)
        {
            system2.Play();
        }

        if (light1RotateAnim)
        {
            light1RotateAnim.Run();
        }

        if (light2RotateAnim)
        {
            light2RotateAnim.Run();
        }
    }

    public void OnPayButtonClicked()
    {
        SoundHelper.Button();
        PaymentController.Instance.BuySubscription(PaymentController.GetVIPCardSku(), null);
        PlatformUtils.ReportRealTimeEvent("vip", "pay", currentParam != null ? currentParam.Source : string.Empty);
        RecordFireBaseLog("vip_pay");

        FirebaseAnalyticsUtil.recordUserBehavior("VIP_subscribe");
    }
    public void OnRestoreClicked()
    {
        SoundHelper.Button();
        PaymentController.Instance.RestorePurchases();
        PlatformUtils.ReportRealTimeEvent("vip", "restore", currentParam != null ? currentParam.Source : string.Empty);

        FirebaseAnalyticsUtil.recordUserBehavior("VIP_restore");
    }
    public void OnCloseButtonClicked()
    {
        SoundHelper.Close();
        Close();

        FirebaseAnalyticsUtil.recordUserBehavior("VIP_close");
    }

    public void OnPrivacyClicked()
    {
        Application.OpenURL("http://www.puzzle-app.example/privacy.html");
    }
    protected override void DoClose()
    {
        // OnDestroy also calls Cleanup, and the isInited check keeps the second call from
        // repeating the teardown.
        Cleanup();
        base.DoClose();
    }

    public void OnPaySuccess(AppEvent<String> appEvent)
    {
        // The success event carries the purchased SKU, and only a match with the VIP card SKU
        // closes the dialog, so other purchases leave it open.
        if (appEvent.data == PaymentController.GetVIPCardSku())
        {
            Close();
        }
    }

    public void OnPayFailure(AppEvent appEvent)
    {
        Debug.LogError("Shop OnPayFailure ");
    }

    /// <summary>
    /// Builds a JSON object from the hint, spin and video-ad counters, the current position as
    /// chapter_level (chapter 3 and level 12 give "3_12") and the stored VIP source, then sends it
    /// as a string under the given event name.
    /// </summary>
    public static void RecordFireBaseLog(string eventName)
    {
        JSONObject noticeObj = new JSONObject();

        string chapter = LevelController.Instance.GetCurrentChapter().ToString();
        string level = LevelController.Instance.GetCurrentLevelOrdinal().ToString();

        int totalVideoAdWatchTimes = UserStrategy.GetTotalVideoAdWatchTimes();

        noticeObj.Add("use_hint_count", ReportHelper.PlayHintCount);
        noticeObj.Add("spin_show_count", ReportHelper.SpinShowCount);
        noticeObj.Add("spin_claimed_count", ReportHelper.SpinClaimedCount);
        noticeObj.Add("level_name", chapter + "_" + level);
        noticeObj.Add("video_ad_count", totalVideoAdWatchTimes);
        noticeObj.Add("vip_source", Reg.vipSource);

        FirebaseAnalyticsUtil.SendEvent(eventName, noticeObj.ToString());
    }
}
