/*
 * Settings panel that toggles music and sound, opens contact, share, gift code and quit, and
 * manages a social login with cloud save. Each toggle flips a GameOptions flag, saves it and
 * refreshes the icon. Login, logout and data load are started here. Their results arrive through
 * the Report methods, which hide the loading panel, update fbLoggedIn and the connect button, and
 * may open the load-data dialog or upload local progress.
 */
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class SettingDialog : Dialog
{
    public Sprite musicOn, musicOff, soundOn, soundOff;

    public CanvasGroup canvasGroup;

    public GameObject mainPanel;
    public GameObject giftCode = null;
    public RectTransform fbButtonTransform = null;
    public RectTransform loadButtonTransform = null;

    public Text fbButtonText = null;

    public Image musicImage, soundImage;

    /// <summary>
    /// Read from the login state in Awake, then kept in step by OnFBConnectClick and the login
    /// reports. The button layout reads only this field.
    /// </summary>
    bool fbLoggedIn;
    /// <summary>
    /// Set by a successful login so the following load result may upload local progress. Every load
    /// result clears it again.
    /// </summary>
    bool isFirstLogin;

    void Awake()
    {
        this.springAction = GetComponent<SpringAction>();
        fbLoggedIn = LoginPlatformUtils.IsFacebookLoggedIn();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        PlatformUtils.ReportEvent("settings", "open", string.Empty);

        this.musicImage.sprite = GameOptions.options.musicOff ? musicOff : musicOn;
        this.soundImage.sprite = GameOptions.options.soundOff ? soundOff : soundOn;

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        this.springAction.OnUpdate = OnTweenCallback;
        this.springAction.SetCurrentAndEndValue(0.8f, 1f, true);

        giftCode.SetActive(true);
        // Adds 190 units of height to the panel to make room for the gift-code row that was just
        // activated.
        mainPanel.GetComponent<RectTransform>().sizeDelta += new Vector2(0, 190);
        AdjustFBConnectUI();
    }

    private void OnTweenCallback(Spring spring)
    {
        float scale = spring.GetCurrentValue();
        this.mainPanel.transform.localScale = new Vector3(scale, scale, 1);
    }

    void AdjustFBConnectUI()
    {
        if (fbLoggedIn)
        {
            // Logged in, the connect button is 400 wide at x -190 and shares its row with the
            // visible load button. Logged out, it is 444 wide at x 0 and the load button is
            // hidden.
            fbButtonTransform.sizeDelta = new Vector2(400, fbButtonTransform.sizeDelta.y);
            fbButtonTransform.anchoredPosition = new Vector2(-190, fbButtonTransform.anchoredPosition.y);
            fbButtonText.text = "Disconnect";
        }
        else
        {
            fbButtonTransform.sizeDelta = new Vector2(444, fbButtonTransform.sizeDelta.y);
            fbButtonTransform.anchoredPosition = new Vector2(0, fbButtonTransform.anchoredPosition.y);
            fbButtonText.text = "Connect";
        }
        loadButtonTransform.gameObject.SetActive(fbLoggedIn);
    }

    public void OnMusicButtonClick()
    {
        SoundHelper.Button();
        GameOptions.options.musicOff = !GameOptions.options.musicOff;
        // Options are saved before the icon and background music are updated.
        OptionsChanged();
        AdjustMusic();
        PlatformUtils.ReportEvent("settings", "music", GameOptions.options.musicOff ? "off" : "on");
        UserBehaviorUtil.TrackUserBehavior("setting", GameOptions.options.musicOff ? "music_off" : "music_on", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_music_" + (GameOptions.options.musicOff ? "off" : "on"));
    }

    public void OnSoundButtonClick()
    {
        GameOptions.options.soundOff = !GameOptions.options.soundOff;
        OptionsChanged();
        AdjustSound();
        SoundHelper.Button();
        PlatformUtils.ReportEvent("settings", "sound", GameOptions.options.soundOff ? "off" : "on");
        UserBehaviorUtil.TrackUserBehavior("setting", GameOptions.options.soundOff ? "sound_off" : "sound_on", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_sound_" + (GameOptions.options.soundOff ? "off" : "on"));
    }

    public void OnQuitButtonClick()
    {
        PlatformUtils.ReportEvent("settings", "quit", string.Empty);
        // The quit prompt replaces the current dialog before this one closes.
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PromptQuit, DialogShow.REPLACE_CURRENT, null);
        Close();
        UserBehaviorUtil.TrackUserBehavior("setting", "quit", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_quit");
    }

    public void OnContactButtonClick()
    {
        PlatformUtils.ReportEvent("settings", "contact", string.Empty);
        SoundHelper.Button();
        PlatformUtils.ContactUs();
        UserBehaviorUtil.TrackUserBehavior("setting", "contact", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_contact");
    }

    public void OnShareButtonClick()
    {
        PlatformUtils.ReportEvent("settings", "share", string.Empty);
        SoundHelper.Button();
        PlatformUtils.ShareApp();
        UserBehaviorUtil.TrackUserBehavior("setting", "share", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_share");
    }

    public void OnGiftCodeButtonClick()
    {
        PlatformUtils.ReportEvent("settings", "gift_code", string.Empty);
        SoundHelper.Button();
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.GiftCodeDialog, DialogShow.OVER_CURRRENT, null);
        UserBehaviorUtil.TrackUserBehavior("setting", "gift_code", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_giftcode");
    }

    public void OnCloseButtonClick()
    {
        PlatformUtils.ReportEvent("settings", "close", string.Empty);
        SoundHelper.Close();
        Close();
        UserBehaviorUtil.TrackUserBehavior("setting", "close", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Setting_close");
    }

    public void OnFBConnectClick()
    {
        // Logout takes effect here at once. Login only shows a loading panel and waits for
        // ReportFacebookLogInSuccess or ReportFacebookLogInCancel to hide it and set the state.
        if (fbLoggedIn)
        {
            LoginPlatformUtils.FacebookLogOut();
            fbLoggedIn = false;
            AdjustFBConnectUI();
            FirebaseAnalyticsUtil.recordUserBehavior("Setting_fb_logout");
        }
        else
        {
            MonoSingleton<ScenesController>.Instance.ShowLoadingPanel();
            LoginPlatformUtils.FacebookLogIn();
            FirebaseAnalyticsUtil.recordUserBehavior("Setting_fb_login");
        }
    }

    public void OnLoadDataClick()
    {
        MonoSingleton<ScenesController>.Instance.ShowLoadingPanel();
        LoginPlatformUtils.LoadData();
    }

    void ReportFacebookLogInSuccess()
    {
        MonoSingleton<ScenesController>.Instance.HideLoadingPanel();
        fbLoggedIn = true;
        isFirstLogin = true;
        AdjustFBConnectUI();
        // A successful login goes straight on to load cloud data, with isFirstLogin set so that an
        // empty result can trigger an upload.
        OnLoadDataClick();
    }

    void ReportFacebookLogInCancel()
    {
        MonoSingleton<ScenesController>.Instance.HideLoadingPanel();
        fbLoggedIn = false;
        AdjustFBConnectUI();
    }

    void ReportLoadDataComplete(string json) {
        MonoSingleton<ScenesController>.Instance.HideLoadingPanel();

        // An empty or unparsable result skips to the upload check below, because the catch
        // swallows any parse error.
        if (!string.IsNullOrEmpty(json)) {
            try {
                JSONNode node = JSON.Parse(json);
                SyncRecord syncRecord = new SyncRecord ();
                // Level defaults to 1, and currentLevel is preferred over the older level key.
                var level = 1;
                if (node ["currentLevel"] != null) {
                    level = node["currentLevel"].AsInt;
                } else if (node ["level"] != null) {
                    level = node["level"].AsInt;
                }
                syncRecord.level = level;
                syncRecord.daily_level = node ["daily_level"];
                syncRecord.diamond = node ["diamond"];
                // A record with a level above 0 is offered through the load-data dialog, and the
                // early return skips the upload.
                if (syncRecord != null && syncRecord.level > 0) {
                    ShowLoadDataDialog (syncRecord);
                    this.isFirstLogin = false;
                    return;
                }
            } catch (System.Exception) {
            }
        }
        // Example: if the first load after login comes back empty with 12 levels unlocked, local
        // data is saved to the cloud. With 9 unlocked, nothing is uploaded.
        if (this.isFirstLogin && MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal() >= 10) {
            // Login success but load empty data.
            LoginPlatformUtils.SaveData ();
        }
        this.isFirstLogin = false;
    }

    private void ReportUploadDataComplete(string success)
    {
        PlatformUtils.ReportEvent("sync_data", "upload", success);
    }

    void AdjustSound()
    {
        soundImage.sprite = GameOptions.options.soundOff ? soundOff : soundOn;
    }

    void AdjustMusic()
    {
        musicImage.sprite = GameOptions.options.musicOff ? musicOff : musicOn;

        // Turning music off stops the background track, and turning it on starts it again.
        if (GameOptions.options.musicOff)
        {
            MonoSingleton<AudioController>.Instance.StopBackgroundMusic();
        }
        else
        {
            SoundHelper.PlayBackgroundMusic();
        }
    }

    private void OptionsChanged()
    {
        GameOptions.Save();
    }

    private void ShowLoadDataDialog(SyncRecord syncRecord)
    {
        LoadDataDialogParam dialogParam = new LoadDataDialogParam();
        dialogParam.syncRecord = syncRecord;
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.LoadDataDialog, DialogShow.REPLACE_CURRENT, dialogParam);
    }

    public override bool CanResponseEscape()
    {
        // Escape is ignored while the scene controller reports loading, so the dialog stays open
        // during a pending login or data load.
        return MonoSingleton<ScenesController>.Instance.IsLoading() == false;
    }
}
