/*
 * Describes one play-mode entry for a scrolling grid, built either from a mode and unlock level or
 * from JSON. CopyFromJSON copies the text fields and unlock settings and maps the "type" tag to a
 * PlayMode. CanActive and IsEnabled decide availability from the unlock level, the app build
 * number and the player's unlocked level.
 */
using System;
using SimpleJSON;

public class PlayModeEntryInfo : IScrollGridViewElementData
{
    public PlayModeEntryInfo(PlayMode type, int unlockLevel) {
        Type = type;
        UnlockLevel = unlockLevel;
    }

    public PlayModeEntryInfo() {
    }

    public static PlayModeEntryInfo CopyFromJSON(JSONNode json)
    {
        PlayModeEntryInfo info = new PlayModeEntryInfo();
        info.IconURL = json["icon"].Value;
        info.BgURL = json["bg"].Value;
        info.Text = json["text"].Value;
        info.LockText = json["lock_text"].Value;
        info.UnlockLevel = json["unlock_level"].AsInt;
        info.UnlockVersion = json["unlock_version"].AsInt;
        info.Tag = json["type"].Value;

        // Matching is case-sensitive; "emoji" and "line" both map to Emoji, and any other tag
        // gives Unknown.
        switch (info.Tag) {
            case "play":
                info.Type = PlayMode.Play;
                break;
            case "time":
                info.Type = PlayMode.Time;
                break;
            case "mole":
                info.Type = PlayMode.Mole;
                break;
            case "daily":
                info.Type = PlayMode.Daily;
                break;
            case "nail":
                info.Type = PlayMode.NailIt;
                break;
            case "tooth":
                info.Type = PlayMode.Tooth;
                break;
            case "snake":
                info.Type = PlayMode.Snake;
                break;
            case "emoji":
            case "line":
                info.Type = PlayMode.Emoji;
                break;
            case "find":
                info.Type = PlayMode.Find;
                break;
            case "lenovo":
                info.Type = PlayMode.Lenovo;
                break;
            default:
                info.Type = PlayMode.Unknown;
                break;
        }

        return info;
    }

    public string IconURL {
        get;
        protected set;
    }
    public string BgURL {
        get;
        protected set;
    }
    public string Text {
        get;
        protected set;
    }
    public string LockText {
        get;
        protected set;
    }
    public int UnlockLevel {
        get;
        protected set;
    }
    public int UnlockVersion {
        get;
        protected set;
    }
    public string Tag {
        get;
        protected set;
    }
    public PlayMode Type {
        get;
        protected set;
    }

    public int currentLevel { get; set; }

    public bool isHasKeyword {
        get;
        set; }

    public bool CanActive()
    {
        // A negative unlock level turns the entry off whatever the build. Otherwise the build
        // number must reach UnlockVersion; e.g. build 40 with UnlockVersion 41 is off.
        if (UnlockLevel < 0)
			return false;
		
        int buildNumber = PlatformUtils.GetBuildNumber();
        if (buildNumber < UnlockVersion)
			return false;

        return true;
    }

    public bool IsEnabled(int unlockedlevel)
    {
        // The comparison is strict: UnlockLevel 5 needs unlockedlevel 6 or more, and 5 itself
        // gives false.
        if(CanActive() && UnlockLevel < unlockedlevel) {
            return true;
        }
        return false;
    }
}
