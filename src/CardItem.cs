/*
 * Holds the card and SKU data for one card offer row. SetInfo only refreshes the price label from
 * the store price of the VIP card SKU.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardItem : MonoBehaviour
{
    public Text priceText;

    public Text originalDiamondText;

    public Text diamondText;

    public Text descriptionText;

    public Button toggleButton;

    public Button container;

    public CardInfo cardInfo;

    public SkuInfo skuInfo;

    private void Awake()
    {
    }

    private void OnDestroy()
    {
        skuInfo = null;
        cardInfo = null;
    }

    public void SetInfo()
    {
        string skuPrice = PlatformUtils.GetSkuPrice(PaymentController.GetVIPCardSku());
        // When no store price comes back, the label keeps whatever text it already had.
        if (!string.IsNullOrEmpty(skuPrice))
        {
            priceText.text = skuPrice;
        }
    }
}
