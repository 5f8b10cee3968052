/*
 * Serves config values as SimpleJSON nodes. OnInit loads Resources "Configs/Global" into
 * localDict, keyed by each top-level property. GetTrigger prefers the remote config string from
 * PlatformUtils.getConfigString(), parsing it in full on every call, and falls back to localDict
 * when that string is empty or parsing throws. The typed getters each turn one key into an int
 * with a default. CurrencyController keeps the diamond balance in CPlayerPrefs under
 * "currency_amount" and raises OnBalanceChanged with the old and new values.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SimpleJSON;

public class ConfigController : MonoSingleton<ConfigController>
{    

    Dictionary<string, JSONNode> localDict = new Dictionary<string, JSONNode>();

    protected void OnInit()
    {
        var jsonConfig = Resources.Load<TextAsset>("Configs/Global");
        ParseConfig(SimpleJSON.JSON.Parse(jsonConfig.text), ref localDict);

        // OnInit must run before GetTrigger, because the local fallback is empty until then.
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("claimNewbieGiftPack", OnNewbieGiftPackClaimed);
    }

    private void OnNewbieGiftPackClaimed(AppEvent<int> evt)
    {
        // Marks the newbie pack as claimed and no longer obtainable.
        CPlayerPrefs.SetBool("newbie_gift_pack", true);
        CPlayerPrefs.SetBool("can_get_newbie_gift_pack", false);
    }

    void ParseConfig(JSONNode json, ref Dictionary<string, JSONNode> dict)
    {
        var nodes = json.AsObject;
        foreach (var item in nodes)
        {
            // Only top-level keys are copied; a repeated key keeps the last value.
            dict[item.Key] = item.Value;
        }
    }

    public JSONNode GetServerTrigger(string key)
    {
        return GetTrigger(key);
    }

    public JSONNode GetTrigger(string key)
    {
        JSONNode obj = null;
        // The remote string is fetched on every call, so callers should not cache the result
        // expecting it to stay current.
        var fireBaseConfig = PlatformUtils.getConfigString();

        //周卡的配置不走远程配置，读取Global里的
        if (key == "weekly_card")
        {
            // Clearing the remote string sends "weekly_card" to the localDict branch.
            fireBaseConfig = null;
        }
        try
        {
            if (string.IsNullOrEmpty(fireBaseConfig))
            {
                if (localDict.ContainsKey(key))
                {
                    obj = localDict[key];
                }
            }
            else
            {
                obj = JSON.Parse(fireBaseConfig);
                // When remote config is present but lacks the key, there is no fallback to
                // localDict; the result is whatever SimpleJSON's indexer gives for an absent key.
                obj = obj[key];
            }
        }
        catch
        {
            if (localDict.ContainsKey(key))
            {
                obj = localDict[key];
            }
            else
            {
                obj = null;
            }
        }

        return obj;
    }

    public int GetVerifyIAPEnabled()
    {
        JSONNode data = GetTrigger("verify_iap");
        if (data != null)
        {
            return data.AsInt;
        }
        else
        {
            return 0;
        }
    }

    public int IsVIPButtonDisabled()
    {
        JSONNode data = GetTrigger("disable_vip");
        if (data != null)
        {
            return data.AsInt;
        }
        else
        {
            return 0;
        }
    }

    public int GetUploadFrequencyLevelCount()
    {
        JSONNode data = GetTrigger("upload_levels");
        if (data != null)
        {
            // Zero or a negative configured value falls back to 10, the same as a missing entry.
            return data.AsInt > 0 ? data.AsInt : 10;
        }
        else
        {
            return 10;
        }
    }
}

public class CurrencyController
{
    public static event System.Action<int, int> OnBalanceChanged;

    /// <summary>
    /// 获取货币的数量
    /// </summary>
    /// <returns></returns>
    public static int GetCurrencyAmount()
    {
        // Reads the raw stored value and returns -10 when the key is absent. Unlike GetBalance, it
        // does not seed a starting balance.
        return CPlayerPrefs.GetInt("currency_amount", -10);
    }

    /// <summary>
    /// 获取当前余额
    /// </summary>
    /// <returns></returns>
    public static int GetBalance()
    {
        // The first call seeds the balance as base * multiplier + extra from "init_diamond_count".
        // For example, base 20, multiplier 2 and extra 20 give 60; with no config entry the
        // balance is also 60. The seed is reported once.
        if (!CPlayerPrefs.HasKey("currency_amount"))
        {
            var jsonNode = ConfigController.Instance.GetServerTrigger("init_diamond_count");
            int initDiamond = 60;
            if (null != jsonNode)
            {
                initDiamond = jsonNode["base"].AsInt * jsonNode["multiplier"].AsInt + jsonNode["extra"].AsInt;
            }

            CPlayerPrefs.SetInt("currency_amount", initDiamond);

            ReportHelper.BalanceChange("init", initDiamond);

            PlatformUtils.ReportDebugEvent("init_diamond_count", "init", string.Format("{0}", initDiamond));
        }
        // The 120 default applies only if the key is still missing after the write above.
        return CPlayerPrefs.GetInt("currency_amount", 120);
    }

    /// <summary>
    /// 设置当前余额
    /// </summary>
    /// <param name="value"></param>
    public static void SetBalance(int value, bool dispathEvent = true)
    {
        // Negative values are ignored without any event. GetBalance runs first, so an unseeded
        // balance is seeded before being overwritten.
        if (value >= 0 && value <= int.MaxValue)
        {
            var preBalance = GetBalance();
            CPlayerPrefs.SetInt("currency_amount", value);
            CPlayerPrefs.Save();
            if (dispathEvent && null != OnBalanceChanged)
            {
                OnBalanceChanged(preBalance, value);
            }
        }
    }

    /// <summary>
    /// 改变余额
    /// </summary>
    /// <param name="value"></param>
    public static void ChangeBalanceBy(int value, bool dispathEvent = true)
    {
        // A zero change does nothing, so no report or event fires.
        if (value == 0)
        {
            return;
        }
        var preBalance = GetBalance();
        int newValue = 0;
        if (value > 0)
        {
            // Gains are capped to avoid overflow: with a balance of int.MaxValue - 5 and value 10,
            // value becomes 5 and the result is int.MaxValue.
            var space = int.MaxValue - preBalance;
            if (value > space)
            {
                value = space;
            }
            newValue = preBalance + value;
        }
        else if (value < 0)
        {
            newValue = preBalance + value;
            // Losses floor at 0: a balance of 30 with value -50 gives 0, while the reported value
            // stays -50.
            if (newValue < 0)
            {
                newValue = 0;
            }
        }
        PlatformUtils.ReportEvent("currency", newValue.ToString(), value.ToString());
        CPlayerPrefs.SetInt("currency_amount", newValue);
        CPlayerPrefs.Save();
        if (dispathEvent && null != OnBalanceChanged)
        {
            OnBalanceChanged(preBalance, newValue);
        }
    }
}
