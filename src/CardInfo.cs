/*
 * Builds a purchasable card from a JSON node and compares card SKUs without regard to case.
 */
using SimpleJSON;

public class CardInfo
{
    /// <summary>
    /// Reads the keys sku, diamond, tag, description and enable; the protected setters leave this
    /// factory and subclasses as the only writers.
    /// </summary>
    public static CardInfo CreateWithJSON(JSONNode jsonNode)
    {
        var result = new CardInfo();
        result.Sku = jsonNode["sku"].Value;
        result.Diamond = jsonNode["diamond"].AsInt;
        result.Tag = jsonNode["tag"].Value;
        result.Description = jsonNode["description"].Value;
        result.IsEnabled = jsonNode["enable"].AsBool;
        return result;
    }

    public string Sku { get; protected set; }
    public int Diamond { get; protected set; }
    public string Tag { get; protected set; }
    public string Description { get; protected set; }
    public bool IsEnabled { get; protected set; }

    public bool IsPackEqualTo(string sku)
    {
        return IsPackEqualTo(Sku, sku);
    }

    public static bool IsPackEqualTo(string skuA, string skuB)
    {
        return StringUtil.IsEqualToIgnoreCase(skuA, skuB);
    }
}
