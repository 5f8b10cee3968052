/*
 * Shows one time-limited offer. SetInfo fills the price, extra percentage and diamond counts from
 * SkuInfo and starts the countdown. Each tick of the countdown updates the time label through
 * OnCountDown, which Awake hooks up.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventItem : MonoBehaviour
{
    public Text priceText;

    public Text originalDiamondText;

    public Text diamondText;

    public Text extraText;

    public Text timeText;

    public Button toggleButton;

    public CountDown countDown;

    public SkuInfo skuInfo;

    private void Awake()
    {
        // The tick handler is connected before SetInfo can start the countdown.
        countDown.OnTick = OnCountDown;
    }

    private void OnDestroy()
    {
        // Stopping the countdown first means no tick arrives once this row is gone.
        countDown.StopCountDown();
        skuInfo = null;
    }

    public void SetInfo(SkuInfo info, double time)
    {
        skuInfo = info;
        string skuPrice = PlatformUtils.GetSkuPrice(skuInfo.Pack);
        if (string.IsNullOrEmpty(skuPrice))
        {
            // This is the fallback when the store has no price. Example: Price 4.99 shows "$4.99".
            priceText.text = string.Format("${0:F2}", skuInfo.Price);
        }
        else
        {
            priceText.text = skuPrice;
        }
        extraText.text = string.Format("{0}% Extra", skuInfo.Extra);
        // The original diamond label is optional on this row.
        if (null != originalDiamondText)
        {
            originalDiamondText.text = string.Format("{0}", skuInfo.OriginalDiamond);
        }
        diamondText.text = string.Format("{0}", skuInfo.Diamond);
        countDown.StartCountDown(time, autoRun: true);
    }

    private void OnCountDown(double time)
    {
        // Negative remaining time is clamped so the label shows zero instead of a negative time.
        if (time < 0.0)
        {
            time = 0.0;
        }
        timeText.text = DateTimeUtil.FormatTime(time);
    }
}
