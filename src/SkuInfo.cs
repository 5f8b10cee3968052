/*
 * Parses one store item from JSON into read-only properties. CreateWithJSON reads pack, price and
 * diamond counts, fills in defaults for optional keys, derives the pre-bonus diamond count from
 * the extra percentage, and maps "stat" to a SkuStatus. IsPackEqualTo compares pack names through
 * StringUtil.IsEqualToIgnoreCase; the instance form uses this item's Pack.
 */
using System;
using SimpleJSON;

public class SkuInfo
{
    public enum SkuStatus
    {
        Normal,	// 普通
        Hot,	// 热销
        Best	// 超值
    }

    public SkuInfo()
    {
    }

    public static SkuInfo CreateWithJSON(JSONNode jsonNode)
    {
        SkuInfo info = new SkuInfo();
        info.Pack = jsonNode["pack"].Value;
        // Optional keys are checked against null before reading; when the check fails, the default
        // in the else branch is used.
        if(jsonNode["original_pack"] != null)
        {
            info.OriginalPack = jsonNode["original_pack"].Value;
        }
        else
        {
            info.OriginalPack = null;
        }

        info.Price = jsonNode["price"].Value;
        if(jsonNode["original_price"] != null)
        {
            info.OriginalPrice = jsonNode["original_price"].Value;
        }
        else
        {
            // A missing original price falls back to the current price, so the two are equal.
            info.OriginalPrice = info.Price;
        }

        info.Diamond = jsonNode["diamond"].AsInt;
        info.Extra = jsonNode["extra"].AsInt;
        if(info.Extra > 0)
        {
            // Treats Extra as a percentage bonus included in Diamond and divides it back out.
            // Diamond 120 with extra 20 gives 120 / 1.2 = 100. Diamond 110 gives 91.67, which
            // Convert.ToInt32 rounds to 92, with ties going to the even integer. Zero or negative
            // extra leaves OriginalDiamond equal to Diamond.
            float percent = info.Extra / 100f;
            info.OriginalDiamond = Convert.ToInt32(info.Diamond / (1 + percent));
        }
        else
        {
            info.OriginalDiamond = info.Diamond;
        }
        info.NoAds = jsonNode["noads"].AsBool;

        string status = jsonNode["stat"].Value;
        // Case-sensitive; any status other than "hot" or "best", including none, gives Normal.
        switch(status)
        {
            case "hot":
                info.Status = SkuStatus.Hot;
                break;
            case "best":
                info.Status = SkuStatus.Best;
                break;
            default:
                info.Status = SkuStatus.Normal;
                break;
        }
        if (jsonNode["is_special_offer"] != null)
        {
            info.IsSpecialOffer = jsonNode["is_special_offer"].AsBool;
        }
        else
        {
            info.IsSpecialOffer = false;
        }
        if (jsonNode["is_special"] != null)
        {
            info.IsSpecial = jsonNode["is_special"].AsBool;
        }
        else
        {
            info.IsSpecial = false;
        }
        if (jsonNode["is_sale"] != null)
        {
            info.IsSale = jsonNode["is_sale"].AsBool;
        }
        else
        {
            info.IsSale = false;
        }
        if (jsonNode["is_card"] != null)
        {
            info.IsCard = jsonNode["is_card"].AsBool;
        }
        else
        {
            info.IsCard = false;
        }
        // Unlike the other flags, enabled defaults to true when absent.
        if (jsonNode["enabled"] != null)
        {
            info.IsEnabled = jsonNode["enabled"].AsBool;
        }
        else
        {
            info.IsEnabled = true;
        }
        info.Icon = jsonNode["icon"].Value;

        info.Tag = jsonNode["tag"].Value;

        return info;
    }

    public string Pack
    {
        get;
        protected set;
    }
    public string OriginalPack
    {
        get;
        protected set;
    }
    public string Price
    {
        get;
        protected set;
    }
    public string OriginalPrice
    {
        get;
        protected set;
    }
    public int Diamond
    {
        get;
        protected set;
    }
    public int Extra
    {
        get;
        protected set;
    }
    public int OriginalDiamond
    {
        get;
        protected set;
    }
    public bool NoAds
    {
        get;
        protected set;
    }
    public SkuStatus Status
    {
        get;
        protected set;
    }
    public bool IsSpecialOffer {
        get;
        protected set;
    }
    public bool IsSpecial {
        get;
        protected set;
    }
    public bool IsSale {
        get;
        protected set;
    }
    public bool IsCard {
        get;
        protected set;
    }
    public bool IsEnabled {
        get;
        protected set;
    }
    public bool IsPackEqualTo(string sku)
    {
        return SkuInfo.IsPackEqualTo(this.Pack, sku);
    }

    public static bool IsPackEqualTo(string skuA, string skuB)
    {
        return StringUtil.IsEqualToIgnoreCase(skuA, skuB);
    }

    // icon
    public string Icon
    {
        get;
        protected set;
    }
    public string Tag
    {
        get;
        protected set;
    }
}
