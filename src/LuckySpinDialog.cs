/*
 * Runs a prize wheel that spins until tapped, then slows onto a chosen sector and grants the
 * prize. The state moves from Ready to Stopping to Claim to Closed. FixedUpdate turns the wheel in
 * Ready and eases it toward targetAngle in Stopping. OnSpinStopped either hands a diamond prize
 * straight to the ad reward dialog or shows the result and waits for a second tap.
 * GenerateResultFromNotify draws the prize when Reg.ShouldLaunchLuckySpin is set and
 * GenerateResult does otherwise; the same flag picks which ad slot counts as loaded. Amounts and
 * multipliers come from the "lucky_spin" server trigger or from fixed defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

[RequireComponent(typeof(SpringAction))]
public class LuckySpinDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public GameObject panel;

    /// <summary>
    /// Prefabs indexed by the LuckySpinResult value; OnSpinStopped instantiates one only when that
    /// index is within the array.
    /// </summary>
    public GameObject[] resultObjs;

    public Text smallBonusText;
    public Text mediumBonusText;
    public Text largeBonusText;

    public RectTransform resultContainer;
    public CanvasGroup resultCanvasGroup;
    
    private Button tapButton;
    private Image spinImage;
    private Button spinButton;
    private Text spinButtonText;

    private Image resultMaskImage;
    private Image resultLightImage;


    /// <summary>
    /// Read by FixedUpdate and the button handler; set to Ready at the end of the first OnShow.
    /// </summary>
    private LuckySpinState state;
    private LuckySpinResult result;
    /// <summary>
    /// Wheel angle in degrees where the spin should stop, chosen once per spin by
    /// CalculateTargetAngle.
    /// </summary>
    private float targetAngle;

    private const float MIN_DISTANCE = 90;
    /// <summary>
    /// Full wheel speed in degrees per second, also used by CalculateTargetAngle as its wrap
    /// threshold.
    /// </summary>
    private const float SPIN_SPEED = 270;

    private int smallBonus;
    private int mediumBonus;
    private int largeBonus;
    private int smallBonusMultiplier;
    private int mediumBonusMultiplier;
    private int largeBonusMultiplier;

    private bool isInited = false;


    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate is the fixed step, so the wheel turns at SPIN_SPEED
    /// degrees per second of game time.
    /// </summary>
    private void FixedUpdate()
    {
        if (state == LuckySpinState.Ready)
        {
            SpinUpdate(SPIN_SPEED);
        }
        else if (state == LuckySpinState.Stopping)
        {
            SpinToTarget(targetAngle);
        }
    }

    /// <summary>
    /// Advances the wheel about z by speed times the step time and returns the degrees added.
    /// </summary>
    private float SpinUpdate(float speed)
    {
        Vector3 target = spinImage.transform.rotation.eulerAngles;
        float distance = speed * Time.deltaTime;
        target.z += distance;
        if (target.z > 360)
        {
            target.z -= 360;
        }
        else if (target.z < 360)
        {
            target.z += 360;
        }
        spinImage.transform.eulerAngles= target;

        return distance;
    }

    /// <summary>
    /// Computes the forward distance left to the target, brought into range by adding 360 once when
    /// it is negative.
    /// </summary>
    private void SpinToTarget(float targetRotation)
    {
        float minDistance = 100;
        float minSpeedRatio = 1;
        Vector3 target = spinImage.transform.rotation.eulerAngles;
        float distance = targetRotation - target.z;
        if (distance < 0)
        {
            distance += 360;
        }

        // With more than 1 degree left, speed is full until the last 100 degrees and then
        // proportional: 50 degrees left gives 270 * 0.5 = 135 degrees per second.
        if (distance > minSpeedRatio)
        {
            if (distance < minDistance)
            {
                distance /= minDistance;
            } else
            {
                distance = 1;
            }
            float speed = SPIN_SPEED * distance;
            SpinUpdate(speed);
        }
        else
        {
            // Within 1 degree the wheel snaps exactly onto the target, and OnSpinStopped moves the
            // state out of Stopping so FixedUpdate stops turning it.
            target.z = targetRotation;
            spinImage.transform.eulerAngles = target;
            OnSpinStopped();
        }
    }

    private void OnSpinStopped()
    {
        // With a rewarded ad ready and a multiplier above 1, a diamond prize skips the claim step:
        // the dialog closes and AdRewardDialog gets the base amount and multiplier.
        if (isLuckySpinAdLoaded())
        {
            switch (result)
            {
                case LuckySpinResult.DiamondPackSmall:
                    if (smallBonusMultiplier > 1)
                    {
                        ReportHelper.SpinClaimedCount++;
                        Close();
                        AddDiamondsWithAds(smallBonus, smallBonusMultiplier, LuckySpinResult.DiamondPackSmall);
                        state = LuckySpinState.Closed;
                        return;
                    }
                    break;
                    
                case LuckySpinResult.DiamondPackMedium:
                    if (mediumBonusMultiplier > 1)
                    {
                        ReportHelper.SpinClaimedCount++;
                        Close();
                        AddDiamondsWithAds(mediumBonus, mediumBonusMultiplier, LuckySpinResult.DiamondPackMedium);
                        state = LuckySpinState.Closed;
                        return;
                    }
                    break;
                    
                case LuckySpinResult.DiamondPackLarge:
                    if (largeBonusMultiplier > 1)
                    {
                        ReportHelper.SpinClaimedCount++;
                        Close();
                        AddDiamondsWithAds(largeBonus, largeBonusMultiplier, LuckySpinResult.DiamondPackLarge);
                        state = LuckySpinState.Closed;
                        return;
                    }
                    break;
                    
                default:
                    break;
            }
        }

        // Otherwise the result is shown, and the next tap on either button goes to Claim.
        state = LuckySpinState.Claim;

        spinButton.interactable = true;

        spinButtonText.text = "TAP TO CLAIM";
        resultMaskImage.DOFade(1, 0.25F);
        resultLightImage.DOFade(0.5F, 0.25F);
        resultCanvasGroup.DOFade(1, 0.25F);

        // The result pops to 1.5, drops back to 1.0 and settles at 1.2, taking 0.85 seconds in
        // all.
        Sequence seq = DOTween.Sequence();
        seq.Append(resultContainer.DOScale(1.5F, 0.25F));
        seq.Append(resultContainer.DOScale(1.0F, 0.35F));
        seq.Append(resultContainer.DOScale(1.2F, 0.25F));
        seq.Play();

        if ((int)result < resultObjs.Length)
        {
            GameObject resultContent = Instantiate(resultObjs[(int)result]);
            resultContent.transform.SetParent(resultContainer, false);
            // Only the diamond prefabs get their amount written into their first child Text.
            switch (result)
            {
                case LuckySpinResult.DiamondPackSmall:
                    resultContent.GetComponentInChildren<Text>().text = string.Empty + smallBonus;
                    break;
                case LuckySpinResult.DiamondPackMedium:
                    resultContent.GetComponentInChildren<Text>().text = string.Empty + mediumBonus;
                    break;
                case LuckySpinResult.DiamondPackLarge:
                    resultContent.GetComponentInChildren<Text>().text = string.Empty + largeBonus;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Setup runs only on the first show; later OnShow calls do nothing beyond the base call.
        if (!isInited)
        {
            isInited = true;

            SoundHelper.Open();
            PlatformUtils.ReportEvent("lucky_spin_panel", "show", string.Empty);

            JSONNode Trigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("lucky_spin");
            if (Trigger != null)
            {
                smallBonus = Trigger["small"].AsInt;
                smallBonusMultiplier = Trigger["small_multi"].AsInt;
                mediumBonus = Trigger["medium"].AsInt;
                mediumBonusMultiplier = Trigger["medium_multi"].AsInt;
                largeBonus = Trigger["large"].AsInt;
                largeBonusMultiplier = Trigger["large_multi"].AsInt;
            }
            else
            {
                // Defaults when the server sends no trigger: 10 gems x6, 20 gems x3 and 100 gems
                // x2.
                smallBonus = 10;
                smallBonusMultiplier = 6;
                mediumBonus = 20;
                mediumBonusMultiplier = 3;
                largeBonus = 100;
                largeBonusMultiplier = 2;
            }

            smallBonusText.text = string.Empty + smallBonus;
            mediumBonusText.text = string.Empty + mediumBonus;
            largeBonusText.text = string.Empty + largeBonus;

            // These lookups need the panel to hold children named TapButton, SpinImage, SpinButton
            // (with a Text child) and MaskImage (with a LightImage child).
            tapButton = panel.transform.Find("TapButton").GetComponent<Button>();
            spinImage = panel.transform.Find("SpinImage").GetComponent<Image>();
            spinButton = panel.transform.Find("SpinButton").GetComponent<Button>();
            spinButtonText = spinButton.transform.Find("Text").GetComponent<Text>();
            resultMaskImage = panel.transform.Find("MaskImage").GetComponent<Image>();
            resultLightImage = resultMaskImage.transform.Find("LightImage").GetComponent<Image>();

            // The wheel's tap area and the button share one handler, which acts by state.
            tapButton.onClick.AddListener(() =>
            {
                OnSpinButtonClicked();
            });
            spinButton.onClick.AddListener(() =>
            {
                OnSpinButtonClicked();
            });

            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);

            // The result overlays start hidden, and OnSpinStopped fades them in.
            resultMaskImage.SetAlpha(0);
            resultLightImage.SetAlpha(0);
            resultCanvasGroup.alpha = 0;

            springAction.OnUpdate = OnTweenCallback;
            springAction.SetCurrentAndEndValue(0.8F, 1F, true);

            state = LuckySpinState.Ready;
        }
    }

    private void OnTweenCallback(Spring spring)
    {
        var v = spring.GetCurrentValue();
        panel.transform.localScale = new Vector3(v, v, 1);
    }

    private void OnSpinButtonClicked()
    {
        // In Ready a tap stops the wheel by picking the result and its angle; Stopping and Closed
        // ignore taps; in Claim a tap grants the prize.
        switch (state)
        {
            case LuckySpinState.Ready:
                state = LuckySpinState.Stopping;
                // The button stays off until OnSpinStopped turns it back on; taps on the tap area
                // meanwhile hit the Stopping case and do nothing.
                spinButton.interactable = false;

                if (Reg.ShouldLaunchLuckySpin)
                {
                    GenerateResultFromNotify();
                }
                else
                {
                    GenerateResult();
                }
                // The result is fixed before the wheel slows, and the angle is derived from it, so
                // the wheel always lands on the prize already chosen.
                targetAngle =  CalculateTargetAngle(result);
                ReportResult();
                UserBehaviorUtil.TrackUserBehavior("lucky_spin", "tap_to_stop", true);
                FirebaseAnalyticsUtil.recordUserBehavior("Play_luckspin_taptostop");
                break;
            case LuckySpinState.Stopping:
                break;
            case LuckySpinState.Claim:
                Claim();

                UserBehaviorUtil.TrackUserBehavior("lucky_spin", "claim", true);

                // Only the hint, ad-hint and purchase results get a named analytics action here.
                string act = string.Empty;
                if (result == LuckySpinResult.UsetHint)
                {
                    act = "Play_luckspin_hint_claim";
                }
                else if (result == LuckySpinResult.WatchAdToHint)
                {
                    act = "Play_luckspin_adhint_claim";
                }
                else if (result == LuckySpinResult.Purchase)
                {
                    act = "Play_luckspin_purchase_claim";
                }
                FirebaseAnalyticsUtil.recordUserBehavior(act);

                break;
            case LuckySpinState.Closed:
                break;
        }
    }

    private void ReportResult()
    {
        switch (result)
        {
            case LuckySpinResult.DiamondPackSmall:
                ReportHelper.LuckySpin("stop", ("d" + smallBonus));
                break;
            case LuckySpinResult.DiamondPackMedium:
                ReportHelper.LuckySpin("stop", ("d" + mediumBonus));
                break;
            case LuckySpinResult.DiamondPackLarge:
                ReportHelper.LuckySpin("stop", ("d" + largeBonus));
                break;
            case LuckySpinResult.UsetHint:
                ReportHelper.LuckySpin("stop", "hint");
                break;
            case LuckySpinResult.WatchAdToHint:
                ReportHelper.LuckySpin("stop", "ad");
                break;
            case LuckySpinResult.Purchase:
                ReportHelper.LuckySpin("stop", "pay0.99");
                break;
            default:
                break;
        }
    }

    public void OnCloseButtonClicked()
    {
        SoundHelper.Close();
        PlatformUtils.ReportEvent("lucky_spin_panel", "close", string.Empty);
        Close();

        UserBehaviorUtil.TrackUserBehavior("lucky_spin", "close", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_luckspin_close");
    }

    /// <summary>
    /// The ad slot checked depends on the same flag that chooses between the two result generators.
    /// </summary>
    private bool isLuckySpinAdLoaded()
    {
        if (Reg.ShouldLaunchLuckySpin)
        {
            return AppHintRewardAd.LuckySpinNotifyAd.IsLoadedWhenShow();
        }
        else
        {
            return AppHintRewardAd.LuckySpinAd.IsLoadedWhenShow();
        }
            
    }

    /// <summary>
    /// rand runs from 0 to 99. With the ad ready the odds are 40% ad hint, 30% small, 20% medium
    /// and 10% large; without it, rolls under 40 fall through to small, which makes small 70%.
    /// </summary>
    private void GenerateResultFromNotify()
    {
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand < 40 && isLuckySpinAdLoaded())
        {
            result = LuckySpinResult.WatchAdToHint;
        }
        else if (rand < 70)
        {
            result = LuckySpinResult.DiamondPackSmall;
        }
        else if (rand < 90)
        {
            result = LuckySpinResult.DiamondPackMedium;
        }
        else if (rand < 100) 
        {
            result = LuckySpinResult.DiamondPackLarge;
        }
        // Every result from this path is marked as spun.
        UserStrategy.MarkSpinned();
    }

    private void GenerateResult()
    {
        // The first spin always gives a free hint.
        if (UserStrategy.IsFirstLuckySpin())
        {
            result = LuckySpinResult.UsetHint;
            UserStrategy.MarkSpinned();
            ReportHelper.LuckySpinRatio("first_hint");
        }
        else
        {
            // With the ad ready the odds are 35% ad hint, 30% small, 20% medium, 5% large, 5%
            // purchase and 5% hint. Without it, a roll such as 20 falls through to small, which
            // rises to 65%.
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand < 35 && isLuckySpinAdLoaded())
            {
                result = LuckySpinResult.WatchAdToHint;
                ReportHelper.LuckySpinRatio("ad_hint");
            } else if (rand < 65)
            {
                result = LuckySpinResult.DiamondPackSmall;
                ReportHelper.LuckySpinRatio("d_small", string.Empty);
            } else if (rand < 85)
            {
                result = LuckySpinResult.DiamondPackMedium;
                ReportHelper.LuckySpinRatio("d_medium");
            } else if (rand < 90)
            {
                result = LuckySpinResult.DiamondPackLarge;
                ReportHelper.LuckySpinRatio("d_large");
            } else if (rand < 95)
            {
                result = LuckySpinResult.Purchase;
                ReportHelper.LuckySpinRatio("purchase");
                return; // Not record spinned
            } else if (rand < 100)
            {
                result = LuckySpinResult.UsetHint;
                ReportHelper.LuckySpinRatio("hint");
                return; // Not record spinned
            }
            // Reached only for ad-hint and diamond results.
            UserStrategy.MarkSpinned();
        }
    }

    private float CalculateTargetAngle(LuckySpinResult spinResult)
    {
        float reulstAngle = 0F;
        // The wheel has six equal 60-degree sectors, with centres at large 0, small 60, hint 120,
        // purchase 180, medium 240 and ad hint 300.
        const float UNIT_ANGLE = 360F / 6;
        switch (spinResult)
        {
            case LuckySpinResult.DiamondPackLarge:
                reulstAngle = 0;
                break;
            case LuckySpinResult.DiamondPackSmall:
                reulstAngle = UNIT_ANGLE;
                break;
            case LuckySpinResult.UsetHint:
                reulstAngle = UNIT_ANGLE * 2;
                break;
            case LuckySpinResult.Purchase:
                reulstAngle = UNIT_ANGLE * 3;
                break;
            case LuckySpinResult.DiamondPackMedium:
                reulstAngle = UNIT_ANGLE * 4;
                break;
            case LuckySpinResult.WatchAdToHint:
                reulstAngle = UNIT_ANGLE * 5;
                break;
            default:
                break;
        }

        // An offset of up to ±27 degrees lands anywhere in the sector while staying 3 degrees off
        // each edge; medium, for example, lands between 213 and 267.
        float distance = (UNIT_ANGLE / 2F) - 3;
        reulstAngle += Random.Range(-distance, distance);
        // Angles of 270 or more are shifted by -360, so an ad hint at 310 becomes -50.
        if (reulstAngle >= SPIN_SPEED)
        {
            reulstAngle -= 360;
        }
        Debug.Log("target angle: " + reulstAngle);
        return reulstAngle;
    }

    /// <summary>
    /// Closes the dialog first, then grants the prize by result and sets the state to Closed so
    /// further taps do nothing.
    /// </summary>
    private void Claim()
    {
        ReportHelper.SpinClaimedCount++;
        Close();
        switch (result)
        {
            case LuckySpinResult.DiamondPackSmall:
                AddDiamonds(smallBonus, smallBonusMultiplier);
                break;
            case LuckySpinResult.DiamondPackMedium:
                AddDiamonds(mediumBonus, mediumBonusMultiplier);
                break;
            case LuckySpinResult.DiamondPackLarge:
                AddDiamonds(largeBonus, largeBonusMultiplier);
                break;
            case LuckySpinResult.UsetHint:
                ReportHelper.LuckySpin("claim", "hint");
                Reg.EventDispatcher.DispatchEvent("useHintForFree");
                break;
            case LuckySpinResult.WatchAdToHint:
                ReportHelper.LuckySpin("claim", "ad");
                // The notify video is tried first; the plain lucky spin video is tried only when
                // that call returns false.
                if (!MonoSingleton<VideoController>.Instance.TryLookVideo("lucky_spin_notify"))
                {
					MonoSingleton<VideoController>.Instance.TryLookVideo("lucky_spin");

                    UserBehaviorUtil.TrackUserBehavior("lucky_spin", "watch_video", true);
                }
                break;
            case LuckySpinResult.Purchase:
                ReportHelper.LuckySpin("claim", "pay0.99");

                MonoSingleton<PaymentController>.Instance.GotoPayment("diamond_lucky_offer_1", "lucky_spin");
                break;
            default:
                break;
        }

        state = LuckySpinState.Closed;
    }

    /// <summary>
    /// Credits the base amount and reports it, then opens the collect dialog starting from the
    /// balance before the credit; the last argument is diamonds/10 capped at 5, so 20 gives 2.
    /// </summary>
    private void AddDiamonds(int diamonds, int multiplier)
    {
        ReportHelper.LuckySpin("claim", ("d" + diamonds));
        CurrencyController.ChangeBalanceBy(diamonds, false);
        ReportHelper.BalanceChange("lucky_spin", diamonds);
        PlatformUtils.ReportDebugEvent("lucky_spin", "claim", string.Format("{0}", diamonds));
        CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - diamonds,
                diamonds, Mathf.Min(5, diamonds / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
    }

    /// <summary>
    /// Nothing is credited here; the amount, multiplier and result go to AdRewardDialog.
    /// </summary>
    private void AddDiamondsWithAds(int diamonds, int multiplier, LuckySpinResult spinResult)
    {
        AdRewardDialogParam param = new AdRewardDialogParam(diamonds, multiplier, spinResult);
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.AdRewardDialog, DialogShow.OVER_CURRRENT, param);
    }

    /// <summary>
    /// Clearing the flag on destroy makes the next wheel use GenerateResult and the regular ad
    /// slot.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Reg.ShouldLaunchLuckySpin)
        {
            Reg.ShouldLaunchLuckySpin = false;
        }
    }

}
