/*
 * Tracks level bonuses in two lists: the bonus slots read once from the "level_bonus" config
 * trigger, and the bonuses the player has claimed, stored as JSON in player prefs. OnInit loads
 * the claimed list and must run before Exists or OnLevelBonusClaimed, which both read it. Each
 * claim is saved at once, and FindBonusInfo maps a level to the nearest configured slot at or
 * after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelBonusController : MonoSingleton<LevelBonusController> {
    public LevelBonusDataFormat levelBonusDataFormat;

    public List<LevelBonusInfo> levelBonusInfos;
    public List<LevelBonusInfo> LevelBonusInfos
    {
        get
        {
            // The list is created before parsing, so it is cached after the first access even when
            // the config is missing or fails to parse, and parsing is never retried.
            if (levelBonusInfos == null)
            {
                levelBonusInfos = new List<LevelBonusInfo>();
                try
                {
                    var config = ConfigController.Instance.GetTrigger("level_bonus");
                    if (config != null)
                    {
                        var levelBonuses = config["slots"].AsArray;
                        foreach (SimpleJSON.JSONNode item in levelBonuses)
                        {
                            LevelBonusInfo info = new LevelBonusInfo();
                            info.levelOrdinal = item["level"].AsInt;
                            info.minValue = item["min_value"].AsInt;
                            info.maxValue = item["max_value"].AsInt;
                            levelBonusInfos.Add(info);
                        }
                        // Ascending level order makes FindBonusInfo's first match the nearest
                        // slot.
                        levelBonusInfos.Sort((x,y) => {
                            return x.levelOrdinal - y.levelOrdinal;
                        });
                    }
                }
                catch (System.Exception)
                {
                    // Slots parsed before a failure stay in the list, unsorted.
                    PlatformUtils.ReportEvent("level_bonus", "parse_failed", string.Empty);
                }
            }
            return levelBonusInfos;
        }
    }

    /// <summary>
    /// Missing or unparsable stored data becomes an empty claim list, and Save writes that result
    /// back at once.
    /// </summary>
    protected void OnInit() {
        try
        {
            var str = CPlayerPrefs.GetString("level_bonus");
            if (string.IsNullOrEmpty(str))
            {
                levelBonusDataFormat = new LevelBonusDataFormat();
                levelBonusDataFormat.bonusList = new List<LevelBonusDataFormat.LevelBonus>();
            }
            else
            {
                levelBonusDataFormat = JsonUtility.FromJson<LevelBonusDataFormat>(str);
            }
        }
        catch (System.Exception)
        {
            levelBonusDataFormat = new LevelBonusDataFormat();
            levelBonusDataFormat.bonusList = new List<LevelBonusDataFormat.LevelBonus>();
        }
        Save();
    }

    public void OnLevelBonusClaimed(LevelBonusDataFormat.LevelBonus bonus)
    {
        levelBonusDataFormat.bonusList.Add(bonus);
        Save();
        PlatformUtils.ReportEvent("level_bonus", "claimed", string.Empty + bonus.diamonds);
    }

    public LevelBonusInfo FindBonusInfo(int levelOrdinal)
    {
        // Returns null when no slot qualifies. With slots at 5, 10 and 20, level 7 gives slot 10,
        // level 10 gives slot 10, and level 25 gives null.
        return LevelBonusInfos.Find(x => levelOrdinal <= x.levelOrdinal);
    }

    public bool Exists(int levelOrdinal)
    {
        // Checks only the claimed list, not the configured slots.
        return levelBonusDataFormat.bonusList.Exists(x => x.levelOrdinal == levelOrdinal);
    }

    private void Save()
    {
        var str = JsonUtility.ToJson(levelBonusDataFormat);
        CPlayerPrefs.SetString("level_bonus", str);
        CPlayerPrefs.Save();
    }
}

/// <summary>
/// Serializable so JsonUtility can round-trip the claimed bonuses through player prefs.
/// </summary>
[System.Serializable]
public class LevelBonusDataFormat
{
    [System.Serializable]
    public class LevelBonus
    {
        public string claimedTime;
        public int levelOrdinal;
        public string levelId;
        public int diamonds;
    }

    public List<LevelBonus> bonusList;
}

/// <summary>
/// Built from the remote config rather than stored, so it carries no serialization attribute.
/// </summary>
public class LevelBonusInfo
{
    public int levelOrdinal;
    public int minValue;
    public int maxValue;
}
