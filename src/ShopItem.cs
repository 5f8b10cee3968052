using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One gem pack row of the shop; ShopDialog wires toggleButton to the purchase of skuInfo.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public Text priceText;

    public Text diamondText;

    public Text originalDiamondText;

    public Text extraText;

    public GameObject hotTag;

    public GameObject bestTag;

    public Button toggleButton;

    public SkuInfo skuInfo;

    private void OnDestroy()
    {
        skuInfo = null;
    }

    public void SetInfo(SkuInfo info)
    {
        skuInfo = info;
        string skuPrice = PlatformUtils.GetSkuPrice(skuInfo.Pack);
        // With no store price, the configured price is shown in dollars, e.g. 4.99 gives "$4.99".
        priceText.text = string.IsNullOrEmpty(skuPrice) ? string.Format("${0:F2}", skuInfo.Price) : skuPrice;
        diamondText.text = string.Format("{0}", skuInfo.Diamond);
        // The original amount and the bonus label show only for packs with an extra percentage.
        bool hasExtra = skuInfo.Extra > 0;
        if (null != originalDiamondText)
        {
            originalDiamondText.text = string.Format("{0}", skuInfo.OriginalDiamond);
            originalDiamondText.gameObject.SetActive(hasExtra);
        }
        if (null != extraText)
        {
            extraText.text = string.Format("{0}% Extra", skuInfo.Extra);
            extraText.gameObject.SetActive(hasExtra);
        }
        if (null != hotTag)
        {
            hotTag.SetActive(skuInfo.Status == SkuInfo.SkuStatus.Hot);
        }
        if (null != bestTag)
        {
            bestTag.SetActive(skuInfo.Status == SkuInfo.SkuStatus.Best);
        }
    }
}
