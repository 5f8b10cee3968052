/*
 * Persists daily-bonus state as JSON in CPlayerPrefs under "daily_bonus": the first login time,
 * the last claim time and a list of claims, with times kept as DateTime strings. OnInit loads or
 * creates the state, saves it, and subscribes to "claimDailyBonus". Each claim appends an entry,
 * updates the claim time, saves, reports, and opens the collect-diamonds dialog.
 * CheckForDailyBonus applies two date checks and takes no action after them.
 */
using System;
using UnityEngine;

public class DailyBonusController : MonoSingleton<DailyBonusController>
{
    public DailyBonusDataFormat dailyBonusDataFormat;

    private DateTime firstLoginTime;
    private DateTime claimedTime;

    protected void OnInit()
    {
        // An empty value and any load failure, such as bad JSON or an unparsable date, both reset
        // to a new state dated now. A corrupt record therefore restarts the whole history.
        try
        {
            var dailyBonusDataString = CPlayerPrefs.GetString("daily_bonus");
            if (string.IsNullOrEmpty(dailyBonusDataString))
            {
                firstLoginTime = DateTime.Now;
                claimedTime = DateTime.Now;
                dailyBonusDataFormat = new DailyBonusDataFormat();
                dailyBonusDataFormat.firstLoginTime = firstLoginTime.ToString();
                dailyBonusDataFormat.claimedTime = dailyBonusDataFormat.firstLoginTime;
                dailyBonusDataFormat.bonusList = new System.Collections.Generic.List<DailyBonusDataFormat.DailyBonus>();


            }
            else
            {
                dailyBonusDataFormat = JsonUtility.FromJson<DailyBonusDataFormat>(dailyBonusDataString);
                firstLoginTime = System.DateTime.Parse(dailyBonusDataFormat.firstLoginTime);
                claimedTime = System.DateTime.Parse(dailyBonusDataFormat.claimedTime);
            }
        }
        catch (Exception)
        {
            firstLoginTime = DateTime.Now;
            claimedTime = DateTime.Now;
            dailyBonusDataFormat = new DailyBonusDataFormat();
            dailyBonusDataFormat.firstLoginTime = firstLoginTime.ToString();
            dailyBonusDataFormat.claimedTime = dailyBonusDataFormat.firstLoginTime;
            dailyBonusDataFormat.bonusList = new System.Collections.Generic.List<DailyBonusDataFormat.DailyBonus>();
        }

        // Saving on every start fixes the first-login time from the very first run.
        Save();

        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("claimDailyBonus", OnDailyBonusClaimed);
    }


    public void CheckForDailyBonus()
    {
        // Only calendar dates are compared, so a first login at 23:59 passes this check at 00:01
        // the next day.
        if (DateTime.Now.Date <= firstLoginTime.Date)//没登录到第二天
        {
            return;
        }

        if (DateTime.Now.Date <= claimedTime.Date)//今天已经领取
        {
            return;
        }


    }

    private void OnDailyBonusClaimed(AppEvent<int> evt)
    {
        claimedTime = DateTime.Now;

        DailyBonusDataFormat.DailyBonus dailyBonus = new DailyBonusDataFormat.DailyBonus();
        // evt.data is the number of diamonds claimed.
        dailyBonus.diamonds = evt.data;
        dailyBonus.dayTime = claimedTime.ToString();
        dailyBonusDataFormat.bonusList.Add(dailyBonus);

        dailyBonusDataFormat.claimedTime = dailyBonus.dayTime;

        Save();


        // The dialog gets the current balance minus the claim as its start value. Its icon count
        // is claim / 240 with a minimum of 3: for example, 1200 gives 5 and 100 gives 3.
        PlatformUtils.ReportEvent("daily_bonus", "claimed", "" + dailyBonus.diamonds);

        //提示弹窗 飞入钻石效果
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, new CollectDiamondsDialogParam(CurrencyController.GetBalance() - dailyBonus.diamonds, dailyBonus.diamonds, Mathf.Max(3, dailyBonus.diamonds / 240)));
    }

    private void Save()
    {
        // JsonUtility writes only the public serializable fields of DailyBonusDataFormat and
        // DailyBonus.
        var str = JsonUtility.ToJson(dailyBonusDataFormat);
        CPlayerPrefs.SetString("daily_bonus", str);
        CPlayerPrefs.Save();

    }
}


[System.Serializable]
public class DailyBonusDataFormat
{
    [System.Serializable]
    public class DailyBonus
    {
        public string dayTime;
        public int diamonds;

    }

    public string firstLoginTime;
    public string claimedTime;

    public System.Collections.Generic.List<DailyBonus> bonusList;

}
