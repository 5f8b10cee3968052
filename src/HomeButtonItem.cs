/*
 * Drives one entry tile in a scrolling grid of play modes. When the grid assigns data,
 * SetElementData clears any countdown left from earlier use and then sets up the tile: the lock
 * overlay, the background sprite and a click handler. Whether the tile is locked is decided by
 * comparing the entry with the player's unlocked level ordinal from LevelController, and this
 * check runs both at setup and again at click time. A click loads the matching mode scene and, for
 * most modes, records analytics events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HomeButtonItem : ScrollGridViewElement<PlayModeEntryInfo>
{
    /// <summary>
    /// Holds the grid position last passed to SetElementData.
    /// </summary>
    private int index;

    [SerializeField] private Button backgroundButton;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image lockMask;
    [SerializeField] private Image lockIcon;
    [SerializeField] private Text lockText;
    [SerializeField] private Text subtitleText;
    [SerializeField] private Image redPoint;

    public PlayModeEntryInfo EntryInfo { get; protected set; }

    /// <summary>
    /// Cleanup runs before the null check, so a reused tile that gets no data still loses its old
    /// countdown and subtitle; EntryInfo and the visuals keep their previous values in that case.
    /// </summary>
    public override void SetElementData(IScrollGridViewElementData value, int index)
    {
        base.SetElementData(value, index);
        this.index = index;

        Cleanup();

        if (elementData == null)
            return;

        EntryInfo = elementData;
        SetupContent();
    }

    public void SetButtonNormal()
    {
        lockMask.gameObject.SetActive(false);
        lockIcon.gameObject.SetActive(false);
        lockText.gameObject.SetActive(false);
        lockText.text = null;
    }

    /// <summary>
    /// Shows the lock overlay. The entry's own LockText is used when it is set; otherwise a message
    /// is built from getUnlockLevel.
    /// </summary>
    public void SetButtonDisabled()
    {
        lockMask.gameObject.SetActive(true);
        lockIcon.gameObject.SetActive(true);
        lockText.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(elementData.LockText))
            lockText.text = string.Format("You will start the challenge at Level {0}", getUnlockLevel());
        else
            lockText.text = elementData.LockText;
    }

    /// <summary>
    /// Returns the next threshold above elementData.currentLevel in the steps 6, 26, 46, 66 and 86,
    /// and 100 beyond those. For example, currentLevel 30 fails the checks for 6 and 26, then
    /// passes the check for 46, so it returns 46. This uses the entry's currentLevel, not the
    /// LevelController value that SetupContent uses to decide the lock.
    /// </summary>
    private int getUnlockLevel()
    {
        if (elementData.currentLevel < 6) return 6;
        if (elementData.currentLevel < 26) return 26;
        if (elementData.currentLevel < 46) return 46;
        if (elementData.currentLevel < 66) return 66;
        if (elementData.currentLevel < 86) return 86;
        return 100;
    }

    public void SetCountDownText(string text)
    {
        subtitleText.text = text;
    }

    void SetupContent()
    {
        var currentLevel = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
        var enabled = elementData.IsEnabled(currentLevel);

        if (enabled)
            SetButtonNormal();
        else
            SetButtonDisabled();

        // The background comes from the download cache when BgURL is set, and otherwise from the
        // theme sprite for the mode type. If neither yields a sprite, the image keeps whatever
        // sprite it had from an earlier use.
        Sprite sprite = null;
        if (!string.IsNullOrEmpty(elementData.BgURL))
            MonoSingleton<DownloadController>.Instance.TryGetSprite(elementData.BgURL, out sprite);

        if (sprite == null)
        {
            sprite = HomeThemeProvider.Instance.GetPlayModeSprite(elementData.Type);
        }
        if (sprite != null)
        {
            backgroundImage.sprite = sprite;
        }

        // Tiles are reused by the grid, so the old listeners are removed first; without this, each
        // reuse would add one more handler and a single click would fire several times.
        backgroundButton.onClick.RemoveAllListeners();
        backgroundButton.onClick.AddListener(() => { OnEntryClicked(this); });
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the DailyCountDown component still exists
    /// for the rest of the current frame.
    /// </summary>
    private void Cleanup()
    {
        var dailyCountDown = gameObject.GetComponent<DailyCountDown>();
        if (dailyCountDown != null)
            Destroy(dailyCountDown);

        SetCountDownText(null);
    }

    /// <summary>
    /// The lock is checked again at click time because the unlocked level can change after setup.
    /// Only the Time mode reacts to a locked click, by showing LockText as a tip; the other modes
    /// do nothing while locked. Mode types not listed in the switch are ignored.
    /// </summary>
    private void OnEntryClicked(HomeButtonItem entry)
    {
        var info = entry.elementData;
        var currentLevel = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
        switch (info.Type)
        {
            case PlayMode.Time:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoTimeLimitedScene();
                }
                else
                {
                    TipController.instance.ShowTip(info.LockText);
                }
                    
                break;
            case PlayMode.Mole:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoMoleScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_mole_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_mole");
                }
                break;
            case PlayMode.NailIt:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoNailItScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_nail_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_nail");
                }
                break;
            case PlayMode.Tooth:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoToothScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_tooth_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_tooth");
                }
                break;
            case PlayMode.Snake:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoSnakeScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_snake_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_snake");
                }
                break;
            case PlayMode.Emoji:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoEmojiScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_line_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_line");
                }
                break;
            case PlayMode.Find:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoFindModeScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_find_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_find");
                }
                break;
            case PlayMode.Lenovo:
                if (info.IsEnabled(currentLevel))
                {
                    MonoSingleton<OthersLevelController>.Instance.GotoLenovoModeScene();
                    UserBehaviorUtil.TrackUserBehavior("home", "cl_imagine_mode");
                    FirebaseAnalyticsUtil.recordUserBehavior("Challenge_imagine");
                }
                    
                break;
        }
    }
}
