using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One-time offer row of the shop: sale price over the struck original price, the gems and an
/// optional no-ads badge.
/// </summary>
public class SpecialOfferItem : MonoBehaviour
{
    public Text priceText;

    public Text originalPriceText;

    public Text diamondText;

    public GameObject noAdsTag;

    public Button toggleButton;

    public SkuInfo skuInfo;

    private void OnDestroy()
    {
        skuInfo = null;
    }

    public void SetInfo(SkuInfo info)
    {
        skuInfo = info;
        priceText.text = GetPrice(skuInfo.Pack, skuInfo.Price);
        if (null != originalPriceText)
        {
            // Offers without an original pack show no struck price.
            originalPriceText.gameObject.SetActive(!string.IsNullOrEmpty(skuInfo.OriginalPack));
            originalPriceText.text = GetPrice(skuInfo.OriginalPack, skuInfo.OriginalPrice);
        }
        diamondText.text = string.Format("{0}", skuInfo.Diamond);
        if (null != noAdsTag)
        {
            noAdsTag.SetActive(skuInfo.NoAds);
        }
    }

    /// <summary>
    /// The store price wins; without it the configured price is shown in dollars.
    /// </summary>
    private static string GetPrice(string pack, string price)
    {
        string skuPrice = string.IsNullOrEmpty(pack) ? null : PlatformUtils.GetSkuPrice(pack);
        return string.IsNullOrEmpty(skuPrice) ? string.Format("${0:F2}", price) : skuPrice;
    }
}
