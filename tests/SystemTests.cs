/*
 * Drives the settings and system dialogs through DialogController's show options and the back key,
 * gift codes and cloud records answered through SendMessage, feedback and report events, downloads
 * from a local HTTP server, hearts and bonuses, and the guides and triggers inside a level. Most
 * tests boot, tap or send a message, run frames so animations and coroutines advance, and then
 * check the current dialog, the saved values and the recorded device calls and events.
 * Process-wide state such as GameOptions is reset after each test, and the small helpers below
 * share the lookup of dialog objects by their "(Clone)" names.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Settings and the system dialogs over DialogController's stack; gift code; cloud save.
public class SystemTests : GameTest
{
    /// <summary>
    /// Prefix of the device calls that AndroidDevice records; tests append a method name to check
    /// which device method was called.
    /// </summary>
    const string Activity = "com.word.puzzle.game.connect.UnityPlayerActivity.";

    // The switches are the process's shared options; later tests start from the defaults.
    public override void Dispose() { GameOptions.options = new GameOptions(); base.Dispose(); }

    /// <summary>
    /// Instantiated dialogs carry the "(Clone)" suffix. If nothing is found, the test fails with a
    /// null reference rather than a failed assertion.
    /// </summary>
    static T Find<T>(string dialog, string path) where T : Component { return GameObject.Find(dialog + "(Clone)/" + path).GetComponent<T>(); }

    /// <summary>
    /// One frame after the show lets the dialog appear before the caller asserts on it.
    /// </summary>
    static void Show(Dialog.DialogType type, DialogShow option = DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, IDialogParam param = null)
    {
        DialogController.Instance.ShowDialog(type, option, param);
        GameHost.Frame();
    }

    void OpenSettings()
    {
        Boot();
        Tap("Home/SettingsButton");
        Assert.IsType<SettingDialog>(CurrentDialog);
    }

    [Fact]
    public void SettingsSwitchesAreKeptAndDriveTheMusic()
    {
        // Both taps switch the option off. The icons change, and LoadOptions reads back the saved
        // values, which shows the switches are stored and not only shown.
        OpenSettings();
        TapIn("MainPanel/MusicButton");
        TapIn("MainPanel/SoundButton");
        Assert.Equal("music_off", Find<Image>("SettingDialog", "MainPanel/MusicButton").sprite.name);
        Assert.Equal("sound_off", Find<Image>("SettingDialog", "MainPanel/SoundButton").sprite.name);
        GameOptions kept = GameOptions.LoadOptions();
        Assert.True(kept.musicOff && kept.soundOff);
        AudioFader music = AudioController.Instance.backgroundMusic;
        // The clip is cleared first, so a non-null clip after turning music back on shows that the
        // switch starts the music again.
        music.activeAudio.clip = null;
        TapIn("MainPanel/MusicButton");
        Assert.NotNull(music.activeAudio.clip);
        Assert.False(GameOptions.LoadOptions().musicOff);
        AssertNoErrors();
    }

    [Fact]
    public void SettingsButtonsGoToTheirHandlers()
    {
        OpenSettings();
        // Contact and share only call their device methods; the test sees them in
        // AndroidDevice.calls.
        TapIn("MainPanel/ContactButton");
        TapIn("MainPanel/ShareButton");
        Assert.Contains(Activity + "sendFeedback", AndroidDevice.calls);
        Assert.Contains(Activity + "shareApp", AndroidDevice.calls);
        TapIn("MainPanel/QuitButton");
        Run(0.5f);
        Assert.IsType<QuitDialog>(CurrentDialog);
        // Yes requests quit, and the dialog still closes once its animation has run.
        TapIn("BgImage/YesButton");
        Assert.True(Application.quitRequested);
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        AssertNoErrors();
    }

    // A dialog shown over another uncovers it when closed; back then closes the one uncovered.
    [Fact]
    public void GiftCodeOverSettingsUncoversSettings()
    {
        OpenSettings();
        TapIn("MainPanel/GiftCodeButton");
        // Submitting an empty code puts a prompt over the gift code dialog. The first Close closes
        // that prompt, and the second closes the gift code dialog and uncovers settings.
        TapIn("MainPanel/SubmitButton");
        TapIn("MainPanel/CloseButton");
        Assert.IsType<GiftCodeDialog>(CurrentDialog);
        TapIn("MainPanel/CloseButton");
        Assert.IsType<SettingDialog>(CurrentDialog);
        Back();
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        // After back and the close animation, the settings object is destroyed and not just
        // hidden.
        Assert.Null(GameObject.Find("SettingDialog(Clone)"));
        AssertNoErrors();
    }

    [Fact]
    public void QuitGameDialogExitsGoesHomeOrContinues()
    {
        Boot();
        Show(Dialog.DialogType.PromptQuitGame);
        // Continue only closes, Exit requests quit, and Home loads the Home scene again, so the
        // log reaches two Home loads counting the boot.
        TapIn("BgImage/ContinueButton");
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Show(Dialog.DialogType.PromptQuitGame);
        TapIn("BgImage/ExitButton");
        Assert.True(Application.quitRequested);
        Show(Dialog.DialogType.PromptQuitGame);
        TapIn("BgImage/HomeButton");
        RunUntil(() => GameHost.Log.Count(l => l == "scene Home") == 2, 5f);
        AssertNoErrors();
    }

    // Back closes only the types DialogController lists; elsewhere Home asks to quit, which is not
    // shown over another dialog.
    [Fact]
    public void BackClosesWhatDialogControllerLetsItClose()
    {
        Boot();
        foreach (var type in new[] { Dialog.DialogType.Pause, Dialog.DialogType.NetworkError, Dialog.DialogType.PromptQuitGame, Dialog.DialogType.PromptQuit })
        {
            Show(type);
            Back();
            Run(0.5f);
            Assert.True(CurrentDialog == null, type.ToString());
        }
        // The game is already booted, so the gift code dialog opens without a second boot.
        OpenGiftCode(false);
        TapIn("MainPanel/SubmitButton");
        // With the prompt on top, back leaves it open, and its Close button is what returns to the
        // gift code dialog.
        Back();
        Assert.IsType<PromptDialog>(CurrentDialog);
        TapIn("MainPanel/CloseButton");
        Assert.IsType<GiftCodeDialog>(CurrentDialog);
        AssertNoErrors();
    }

    // Over settings: a default show is dropped, a stacked dialog hides it until closed, a
    // replacing one closes it.
    [Fact]
    public void DialogShowOptionsDropStackOrReplace()
    {
        OpenSettings();
        // The default option drops this show while settings is up, so no pause object is ever
        // made.
        Show(Dialog.DialogType.Pause);
        Assert.IsType<SettingDialog>(CurrentDialog);
        Assert.Null(GameObject.Find("PauseDialog(Clone)"));
        // STACK deactivates settings. GameObject.Find only finds active objects, so it returns
        // null until OK closes the stacked dialog and settings comes back.
        Show(Dialog.DialogType.NetworkError, DialogShow.STACK);
        Assert.Null(GameObject.Find("SettingDialog(Clone)"));
        TapIn("BgImage/OkButton");
        Assert.IsType<SettingDialog>(CurrentDialog);
        Assert.NotNull(GameObject.Find("SettingDialog(Clone)"));
        // REPLACE_CURRENT makes the new dialog current at once, and settings is destroyed after
        // the close animation.
        Show(Dialog.DialogType.NetworkError, DialogShow.REPLACE_CURRENT);
        Assert.IsType<NetworkErrorDialog>(CurrentDialog);
        Run(0.5f);
        Assert.Null(GameObject.Find("SettingDialog(Clone)"));
        TapIn("BgImage/OkButton");
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        AssertNoErrors();
    }

    /// <summary>
    /// Tests that have already booted pass false to open the dialog on the running game.
    /// </summary>
    void OpenGiftCode(bool boot = true)
    {
        if (boot) Boot();
        Show(Dialog.DialogType.GiftCodeDialog);
        Assert.IsType<GiftCodeDialog>(CurrentDialog);
    }

    /// <summary>
    /// Reads the message text of the prompt dialog that is showing.
    /// </summary>
    static string Prompt() { return Find<Text>("PromptDialog", "MainPanel/Message").text; }

    [Fact]
    public void GiftCodeIsRefusedEmptyAndByTheServer()
    {
        OpenGiftCode();
        // An empty code is refused on the spot with a prompt, and no verification call reaches the
        // device.
        TapIn("MainPanel/SubmitButton");
        Assert.Equal("Please enter correct gift code.", Prompt());
        Assert.DoesNotContain(Activity + "verifyGiftCode", AndroidDevice.calls);
        TapIn("MainPanel/CloseButton");
        // A code with spaces around it is submitted; this time the device verification is called.
        Find<InputField>("GiftCodeDialog", "MainPanel/CodeInput").text = " WORDS ";
        TapIn("MainPanel/SubmitButton");
        Assert.Contains(Activity + "verifyGiftCode", AndroidDevice.calls);
        // After 0.2 s the refusal shows as the prompt, no scene load is left running, and submit
        // is enabled again for another try.
        Run(0.2f);
        Assert.Equal("Invalid gift code.", Prompt());
        Assert.False(ScenesController.Instance.IsLoading());
        Assert.True(Find<Button>("GiftCodeDialog", "MainPanel/SubmitButton").interactable);
        AssertNoErrors();
    }

    [Fact]
    public void GiftCodeReplyCreditsOnceAndShowsTheCollectDialog()
    {
        OpenGiftCode();
        int balance = CurrencyController.GetBalance();
        // A reply with code 0 and 600 diamonds credits them, and the collect dialog replaces the
        // gift code dialog.
        GameMaster.Instance.SendMessage("OnGiftCodeVerificationCallback", "{\"code\":0,\"data\":{\"params\":{\"diamond\":600}}}");
        GameHost.Frame();
        Assert.Equal(balance + 600, CurrencyController.GetBalance());
        Assert.IsType<CollectDiamondsDialog>(CurrentDialog);
        Run(0.5f);
        Assert.Null(GameObject.Find("GiftCodeDialog(Clone)"));
        // After the gift code dialog has closed, the balance is still up by exactly 600, so the
        // credit is applied only once.
        Assert.Equal(balance + 600, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    /// <summary>
    /// Rows: code 0 without data closes the dialog; 302 shows the server's message; 301 leaves the
    /// gift code dialog open with no prompt; a reply that is not JSON shows "Unknown error.". None
    /// of them changes the balance.
    /// </summary>
    [Theory]
    [InlineData("{\"code\":0}", null)]
    [InlineData("{\"code\":302,\"msg\":\"Expired.\"}", "Expired.")]
    [InlineData("{\"code\":301}", null)]
    [InlineData("not json", "Unknown error.")]
    public void GiftCodeRepliesWithoutDiamonds(string reply, string prompt)
    {
        OpenGiftCode();
        int balance = CurrencyController.GetBalance();
        GameMaster.Instance.SendMessage("OnGiftCodeVerificationCallback", reply);
        Run(0.5f);
        Assert.Equal(balance, CurrencyController.GetBalance());
        if (prompt != null) Assert.Equal(prompt, Prompt());
        else if (reply.Contains(":0}")) Assert.True(CurrentDialog == null);
        else Assert.IsType<GiftCodeDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void SignInIsRefused()
    {
        OpenSettings();
        // Sign-in only calls the device login. With no result coming back, settings stays open,
        // the button still reads "Connect" and no load button is created.
        TapIn("MainPanel/FBButton");
        Assert.Contains("com.word.puzzle.game.connect.sync.DataSyncManager.facebookLogIn", AndroidDevice.calls);
        Assert.IsType<SettingDialog>(CurrentDialog);
        Assert.False(ScenesController.Instance.IsLoading());
        Assert.Equal("Connect", Find<Text>("SettingDialog", "MainPanel/FBButton/Text").text);
        Assert.Null(GameObject.Find("SettingDialog(Clone)/MainPanel/LoadButton"));
        AssertNoErrors();
    }

    // A cloud record offered after sign-in replaces settings; loading it restores balance, level and
    // challenge count.
    [Fact]
    public void CloudRecordIsOfferedAndRestored()
    {
        OpenSettings();
        // The record goes to the open settings dialog, which opens the load dialog showing the
        // cloud diamonds and level as text.
        CurrentDialog.SendMessage("ReportLoadDataComplete", "{\"level\":12,\"daily_level\":3,\"diamond\":250}");
        Assert.IsType<LoadDataDialog>(CurrentDialog);
        Assert.Equal("250", Find<Text>("LoadDataDialog", "MainPanel/FBDiamond").text);
        Assert.Equal("12", Find<Text>("LoadDataDialog", "MainPanel/FBLevel").text);
        // Loading sets the balance to 250 rather than adding it, and sets the level ordinal and
        // the daily challenge count from the record. The dialog then closes.
        TapIn("MainPanel/LoadButton");
        Assert.Equal(250, CurrencyController.GetBalance());
        Assert.Equal(12, LevelController.Instance.GetCurrentLevelOrdinal());
        Assert.Equal(3, DailyController.Instance.GetChallengeCount());
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        AssertNoErrors();
    }

    /// <summary>
    /// An empty string, a record with level 0 and broken JSON each leave settings as the current
    /// dialog.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("{\"level\":0}")]
    [InlineData("{broken")]
    public void NoUsableCloudRecordLeavesSettings(string json)
    {
        OpenSettings();
        CurrentDialog.SendMessage("ReportLoadDataComplete", json);
        Assert.IsType<SettingDialog>(CurrentDialog);
    }
}

// Like or dislike, feedback, reporting and the counters it keeps.
public class FeedbackAndReportTests : GameTest
{
    /// <summary>
    /// Reads the text of the first Text under the Tip toast.
    /// </summary>
    static string Tip() { return GameObject.Find("Tip(Clone)").GetComponentInChildren<Text>().text; }

    /// <summary>
    /// The parameter tells the prefer dialog which kind of play it was opened from.
    /// </summary>
    void ShowPrefer(PreferDialogParam source)
    {
        Boot();
        DialogController.Instance.ShowDialog(Dialog.DialogType.PreferDialog, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, source);
        GameHost.Frame();
    }

    [Fact]
    public void LikeThanksAndCloses()
    {
        ShowPrefer(PreferDialogParam.NORMAL);
        // Like shows the thank-you tip, reports feedback_like and closes the dialog.
        Tap("PreferDialog(Clone)/MainPanel/LikeButton");
        Assert.Equal("Thank you for your feedback!", Tip());
        Assert.Contains("sendEvents: user_behavior, feedback_like, 1_1", Reporting.events);
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        AssertNoErrors();
    }

    [Fact]
    public void DislikeAsksForFeedbackExceptInTimedPlay()
    {
        ShowPrefer(PreferDialogParam.TIME_LIMITED);
        // From timed play, dislike closes with the thank-you tip. From normal play it opens the
        // feedback form, and the prefer dialog is destroyed after its close animation.
        Tap("PreferDialog(Clone)/MainPanel/DislikeButton");
        Assert.True(CurrentDialog == null);
        Assert.Equal("Thank you for your feedback!", Tip());
        ShowPrefer(PreferDialogParam.NORMAL);
        Tap("PreferDialog(Clone)/MainPanel/DislikeButton");
        Assert.IsType<FeedbackDialog>(CurrentDialog);
        Run(0.5f);
        Assert.Null(GameObject.Find("PreferDialog(Clone)"));
        AssertNoErrors();
    }

    // The name given is kept for the next form, an empty one clears it; nothing is sent without a
    // word and a level.
    [Fact]
    public void FeedbackKeepsTheNameAndNeedsAWord()
    {
        Boot();
        // A stored name fills the name field when the form opens.
        CPlayerPrefs.SetString("feedback_input_name", "Ann");
        DialogController.Instance.ShowDialog(Dialog.DialogType.FeedbackDialog);
        GameHost.Frame();
        InputField name = GameObject.Find("FeedbackDialog(Clone)/MainPanel/NameInput").GetComponent<InputField>();
        Assert.Equal("Ann", name.text);
        // Submitting an empty name stores the empty string, so the next form opens blank. The
        // thank-you tip still shows, but no edit event is sent without a word and a level.
        name.text = "";
        Tap("FeedbackDialog(Clone)/MainPanel/SubmitButton");
        Assert.Equal("", CPlayerPrefs.GetString("feedback_input_name"));
        Assert.Equal("Thank you for your feedback!", Tip());
        Assert.DoesNotContain(Reporting.events, e => e.StartsWith("sendEvents: edit"));
        AssertNoErrors();
    }

    [Fact]
    public void EventsReachTheDeviceSide()
    {
        Boot();
        Tap("Home/SettingsButton");
        // Opening settings from Home sends three events; the last one carries "1@" followed by the
        // current balance.
        Assert.Contains("sendEvents: settings, open, ", Reporting.events);
        Assert.Contains("sendEvents: user_behavior, home_setting, ", Reporting.events);
        Assert.Contains("sendEvent: Home_setting, {\"info\":\"1@" + CurrencyController.GetBalance() + "\"}", Reporting.events);
        Tap("SettingDialog(Clone)/MainPanel/QuitButton");
        Tap("QuitDialog(Clone)/BgImage/NoButton");
        // Choosing No on the quit dialog sends these counters joined by dashes, in this order.
        string counters = string.Join("-", CurrencyController.GetBalance(), 1, ReportHelper.PlayLevels, 0, ReportHelper.PlayMissCount, ReportHelper.PlayHintCount);
        Assert.Contains("sendEvents: quit_game, no, " + counters, Reporting.events);
        AssertNoErrors();
    }

    // The stored version decides upgrade: none 0, the same 1, a later or unreadable one 2.
    [Theory]
    [InlineData(null, 0)]
    [InlineData("{\"version\":\"1.0\",\"ad_complete\":4}", 1)]
    [InlineData("{\"version\":\"0.9\"}", 0)]
    [InlineData("{\"version\":\"2.0\"}", 2)]
    [InlineData("{\"version\":\"1.0a\"}", 2)]
    public void ReportFieldsKeepTheVersionAndCounters(string stored, int upgrade)
    {
        // An earlier stored version, 0.9, also gives 0, as when nothing is stored.
        if (stored != null) CPlayerPrefs.SetString("report_fields", stored);
        ReportHelper.Initiazlize();
        Assert.Equal(upgrade, ReportHelper.Strategy.upgrade);
        // After Initiazlize the stored fields always hold version 1.0. ad_complete keeps a stored
        // 4 and otherwise is 0.
        var kept = JsonUtility.FromJson<ReportHelper.StrategyFields>(CPlayerPrefs.GetString("report_fields"));
        Assert.Equal("1.0", kept.version);
        Assert.Equal(stored != null && stored.Contains("ad_complete") ? 4 : 0, kept.ad_complete);
    }
}

// Downloads fetch from a server this test starts on 127.0.0.1 into their caches.
public class DownloadTests : GameTest
{
    readonly string root;
    /// <summary>
    /// Counted with Interlocked so that requests served at the same time are not lost from the
    /// count.
    /// </summary>
    int requests;

    // A PNG header naming a 16x16 image, enough for the texture stand-in to read its size.
    static readonly byte[] Png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 16, 0, 0, 0, 16, 8, 6, 0, 0, 0, 0, 0, 0, 0 };

    public DownloadTests()
    {
        // The server answers by extension: the PNG bytes, the text "hello", three bytes for .mp4,
        // and an empty body for anything else.
        root = Serve(path =>
        {
            System.Threading.Interlocked.Increment(ref requests);
            return path.EndsWith(".png") ? Png : path.EndsWith(".txt") ? System.Text.Encoding.UTF8.GetBytes("hello") : path.EndsWith(".mp4") ? new byte[] { 1, 2, 3 } : new byte[0];
        });
    }

    // The requests take real time, so frames are run with short waits between them.
    static void Await(System.Func<bool> done)
    {
        // Fails after 10 s. Each pass runs one frame so the game's coroutines and callbacks can
        // advance.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (; !done(); System.Threading.Thread.Sleep(5))
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            GameHost.Frame();
        }
    }

    [Fact]
    public void DownloadControllerCachesImagesAndSkipsFailures()
    {
        Boot();
        Sprite sprite;
        DownloadController.Instance.Download(root + "a.png");
        // The same URL is asked for twice and a failing one once. Two requests in total show that
        // the duplicate is not fetched again.
        DownloadController.Instance.Download(root + "a.png");
        DownloadController.Instance.Download(root + "missing.jpg");
        Await(() => DownloadController.Instance.TryGetSprite(root + "a.png", out sprite));
        Run(0.5f);
        DownloadController.Instance.TryGetSprite(root + "a.png", out sprite);
        // The sprite is 16 wide, the size named in the PNG header. The failed download leaves no
        // cached sprite.
        Assert.Equal(16f, sprite.rect.width);
        Assert.False(DownloadController.Instance.TryGetSprite(root + "missing.jpg", out sprite));
        Assert.Equal(2, requests);
        AssertNoErrors();
    }

    [Fact]
    public void AsyncImageDownloadFetchesOnceThenReadsItsCache()
    {
        var images = new GameObject("Images").AddComponent<AsyncImageDownload>().Instance;
        var answers = new System.Collections.Generic.List<bool>();
        // The first call fetches. The second is answered from the cache, since only two requests
        // reach the server: b.png once and none.gif once.
        images.SetAsyncImage(root + "b.png", (ok, texture) => answers.Add(ok && texture.width == 16));
        Await(() => answers.Count == 1);
        images.SetAsyncImage(root + "b.png", (ok, texture) => answers.Add(ok && texture.width == 16));
        // The failed image answers with ok false and a null texture.
        images.SetAsyncImage(root + "none.gif", (ok, texture) => answers.Add(ok || texture != null));
        Await(() => answers.Count == 3);
        Assert.Equal(new[] { true, true, false }, answers);
        Assert.Equal(2, requests);
    }

    [Fact]
    public void HttpClientFetchesText()
    {
        string text = null;
        // DownloadText is a coroutine, so it needs a MonoBehaviour to run on.
        new GameObject("Runner").AddComponent<AsyncImageDownload>().StartCoroutine(HTTPClient.DownloadText(root + "t.txt", s => text = s));
        Await(() => text != null);
        Assert.Equal("hello", text);
    }

    // A video is cached under its URL; a cached one is not fetched again, and the oldest files
    // beyond the limit are pruned first.
    [Fact]
    public void DownloadManagerCachesVideosAndPrunesTheOldest()
    {
        // Takes the first URL whose Base64 form of its UTF-8 bytes contains a '/', so the cache
        // must handle such a URL.
        string url = Enumerable.Range(0, 99).Select(i => root + "v" + i + "\u00ff.mp4").First(u => System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(u)).Contains("/"));
        // Creates MAX_CACHE_NUM + 2 old cache files, dated from 30 days ago onwards, so old0 is
        // the oldest and each later index is one day newer.
        for (int i = 0; i < DownloadManager.MAX_CACHE_NUM + 2; i++)
        {
            string old = System.IO.Path.Combine(saveFolder, DownloadManager.PREFIX + "old" + i);
            System.IO.File.WriteAllText(old, "");
            System.IO.File.SetLastWriteTime(old, System.DateTime.Now.AddDays(-30 + i));
        }
        var done = new System.Collections.Concurrent.ConcurrentQueue<bool>();
        new DownloadManager().DownloadFile(url, done.Enqueue);
        Await(() => done.Count == 1);
        Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(DownloadManager.GetLocalFile(url)));
        // old1 is removed while old2 remains, which shows that pruning takes the oldest files
        // first.
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(saveFolder, DownloadManager.PREFIX + "old1")));
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(saveFolder, DownloadManager.PREFIX + "old2")));
        // No wait is needed here: for a file already cached the callback reports false straight
        // away, and the server still sees only one request.
        new DownloadManager().DownloadFile(url, done.Enqueue);
        Assert.Equal(new[] { true, false }, done);
        Assert.Equal(1, requests);
    }
}

// Hearts in /hi.dat, level bonuses from the Global config and daily bonus claims.
public class HeartAndBonusTests : GameTest
{
    /// <summary>
    /// Builds a game object from a JSON description that carries a HeartControl.
    /// </summary>
    static HeartControl Hearts() { return Views.Build("{\"name\": \"Hearts\", \"components\": [{\"type\": \"HeartControl\"}]}").GetComponent<HeartControl>(); }

    // Hearts recover one per 30 minutes away, counted once; used hearts are saved on pause.
    [Fact]
    public void HeartsRecoverWhileAwayAndAreSavedOnPause()
    {
        // 61 minutes away covers two full 30-minute periods, so 1 heart becomes 3.
        HeartInfo.info = new HeartInfo { heartNum = 1, startRecoverTime = System.DateTime.Now.AddMinutes(-61) };
        HeartControl hearts = Hearts();
        Assert.Equal("3", hearts.heartNumText.text);
        Assert.True(hearts.UseHeart(3));
        Assert.False(hearts.UseHeart());
        GameHost.Frame();
        Assert.StartsWith("28:", hearts.recoverTimeText.text);
        // Pausing saves the used hearts, and resuming does not count the time away again.
        hearts.SendMessage("OnApplicationPause", true);
        Assert.Equal(0, HeartInfo.LoadInfo().heartNum);
        hearts.SendMessage("OnApplicationPause", false);
        Assert.Equal("0", hearts.heartNumText.text);
        // While unlimited is open, UseHeart succeeds and the count stays at 0.
        hearts.OpenUnlimited(1);
        Assert.True(hearts.UseHeart(2));
        Assert.Equal("0", hearts.heartNumText.text);
    }

    [Fact]
    public void HeartsAreFullAfterADayAway()
    {
        // Two days away fills the hearts up to 5. The unlimited period ended an hour ago, so
        // hearts run out after five uses.
        HeartInfo.info = new HeartInfo { heartNum = 0, startRecoverTime = System.DateTime.Now.AddDays(-2), unlimitedEndTime = System.DateTime.Now.AddHours(-1) };
        HeartControl hearts = Hearts();
        Assert.Equal("5", hearts.heartNumText.text);
        Assert.Equal("Full", hearts.recoverTimeText.text);
        Assert.True(hearts.UseHeart(5));
        Assert.False(hearts.UseHeart());
    }

    [Fact]
    public void LevelBonusSlotsAndClaimsAreKept()
    {
        Boot();
        LevelBonusController bonus = LevelBonusController.Instance;
        // Level 7 falls in the slot for level 10 and level 11 in a slot whose maximum is 30. No
        // slot covers level 31.
        Assert.Equal(10, bonus.FindBonusInfo(7).levelOrdinal);
        Assert.Equal(30, bonus.FindBonusInfo(11).maxValue);
        Assert.Null(bonus.FindBonusInfo(31));
        bonus.OnLevelBonusClaimed(new LevelBonusDataFormat.LevelBonus { levelOrdinal = 10, diamonds = 8 });
        Assert.Contains("sendEvents: level_bonus, claimed, 8", Reporting.events);
        // After a reboot, the claim for level 10 is still recorded and level 30 stays unclaimed.
        Boot();
        Assert.True(LevelBonusController.Instance.Exists(10));
        Assert.False(LevelBonusController.Instance.Exists(30));
    }

    [Fact]
    public void DailyBonusClaimIsRecordedAndCollected()
    {
        Boot();
        string first = DailyBonusController.Instance.dailyBonusDataFormat.firstLoginTime;
        // Claiming 50 diamonds through the event dispatcher shows the collect dialog.
        Reg.EventDispatcher.DispatchEventWith("claimDailyBonus", 50);
        GameHost.Frame();
        Assert.IsType<CollectDiamondsDialog>(CurrentDialog);
        // After a reboot, the first login time is unchanged and there is a single bonus entry
        // whose day time equals the claim time.
        Boot();
        var kept = DailyBonusController.Instance.dailyBonusDataFormat;
        Assert.Equal(first, kept.firstLoginTime);
        Assert.Equal(50, kept.bonusList.Single().diamonds);
        Assert.Equal(kept.claimedTime, kept.bonusList[0].dayTime);
        AssertNoErrors();
    }
}

// In a classic level: the pause menu, the swipe guide, the hint tip after misses, the hint button
// guide, and the triggers that decide them.
public class InLevelTests : GameTest
{
    static GuideController Guides { get { return GuideController.instance; } }

    /// <summary>
    /// The optional action runs after boot and before the level is chosen. The last second of
    /// running gives the guides time to come up.
    /// </summary>
    void Play(int ordinal = 1, System.Action then = null)
    {
        Boot();
        then?.Invoke();
        LevelController.Instance.SetCurrentLevelOrdinal(ordinal);
        Tap("Home/PlayButton");
        WaitForScene(SceneHelper.MAIN);
        Run(1f);
    }

    static void Swipe(string word)
    {
        var used = new System.Collections.Generic.List<int>();
        foreach (char ch in word)
        {
            // Picks an unused box holding the letter, so a repeated letter uses a different box.
            // First throws if no such box is left.
            int slot = Enumerable.Range(0, Pan.instance.letterBoxes.Count).First(i => !used.Contains(i) && Pan.instance.letterBoxes[i].Letter == ch.ToString());
            used.Add(slot);
            Input.mousePosition = Pan.instance.letterPositions[slot];
            Input.SetMouseButton(0, true);
            GameHost.Frame();
        }
        // Releasing the button ends the word.
        Input.SetMouseButton(0, false);
        GameHost.Frame();
    }

    static void WaitForScene(string scene)
    {
        // The scene must be active and also no longer loading, or the next tap could land during
        // the load.
        RunUntil(() => SceneManager.GetActiveScene().name == scene && !ScenesController.Instance.IsSceneLoading, 10f);
    }

    [Fact]
    public void PauseRoutesToSettingsChaptersAndHome()
    {
        Play();
        Tap("Main/PauseButton");
        Tap("PauseDialog(Clone)/BgImage/SettingButton");
        // Opening settings from pause replaces it: back from settings leaves no dialog at all.
        Assert.IsType<SettingDialog>(CurrentDialog);
        Back();
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Tap("Main/PauseButton");
        Back();
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Tap("Main/PauseButton");
        Tap("PauseDialog(Clone)/BgImage/ChaptersButton");
        // Chapters goes to the level list and leaves no dialog open; the level is started again to
        // check the Home route.
        WaitForScene(SceneHelper.LEVEL_LIST);
        Assert.True(CurrentDialog == null);
        Play();
        Tap("Main/PauseButton");
        Tap("PauseDialog(Clone)/BgImage/HomeButton");
        WaitForScene(SceneHelper.HOME);
        AssertNoErrors();
    }

    // Like or dislike and feedback from a level name its id.
    [Fact]
    public void FeedbackFromALevelNamesTheLevel()
    {
        Play();
        string id = SceneHelper.GetCurrentActiveLevelId();
        Tap("Main/FeedbackButton");
        Tap("PreferDialog(Clone)/MainPanel/DislikeButton");
        GameObject.Find("FeedbackDialog(Clone)/MainPanel/WordInput").GetComponent<InputField>().text = "TAC";
        GameObject.Find("FeedbackDialog(Clone)/MainPanel/NameInput").GetComponent<InputField>().text = "Ann";
        Tap("FeedbackDialog(Clone)/MainPanel/SubmitButton");
        // Both events carry the level id. The edit event joins the name and the word with two
        // underscores.
        Assert.Contains("sendEvents: feedback, " + id + ", dislike", Reporting.events);
        Assert.Contains("sendEvents: edit, " + id + ", Ann__TAC", Reporting.events);
        AssertNoErrors();
    }

    [Fact]
    public void RestoringACloudRecordInALevelReloadsHome()
    {
        Play();
        // Restoring a record during a level reloads Home and applies its balance and unlocked
        // level.
        LoginPlatformUtils.RestoreRecordData(new SyncRecord { diamond = 250, level = 12, daily_level = 3 });
        WaitForScene(SceneHelper.HOME);
        Assert.Equal(250, CurrencyController.GetBalance());
        Assert.Equal(12, LevelController.Instance.GetUnlockedLevelOrdinal());
        AssertNoErrors();
    }

    [Fact]
    public void SwipeGuideShowsOnTheFirstLevelAndEndsWhenThePlayerSwipes()
    {
        Play();
        Assert.True(Guides.IsShowing(Guide.GuideType.SwipeToFormAWord));
        Assert.False(Guide.IsDone(Guide.GuideType.SwipeToFormAWord));
        // The first word marks the guide done, but it stays on screen until the next swipe.
        Swipe("CAT");
        Assert.True(Guide.IsDone(Guide.GuideType.SwipeToFormAWord));
        Assert.True(Guides.IsShowing(Guide.GuideType.SwipeToFormAWord));
        Swipe("ACT");
        Assert.False(Guides.IsShowing(Guide.GuideType.SwipeToFormAWord));
        AssertNoErrors();
    }

    [Fact]
    public void HintTipShowsOnceAfterTheConfiguredMisses()
    {
        Play();
        // Three misses in a row show the hint tip. After 7 s it hides and is marked done, so three
        // more misses do not bring it back.
        for (int i = 0; i < 3; i++) Swipe("TA");
        Assert.True(Guides.IsShowing(Guide.GuideType.HintTip));
        Assert.Equal("Stuck? Tap the hint to reveal a letter.", GameObject.Find("Main/GuideController/HintTip/Content/Banner/Text").GetComponent<Text>().text);
        Run(7f);
        Assert.False(Guides.IsShowing(Guide.GuideType.HintTip));
        Assert.True(Guide.IsDone(Guide.GuideType.HintTip));
        for (int i = 0; i < 3; i++) Swipe("TA");
        Assert.False(Guides.IsShowing(Guide.GuideType.HintTip));
        AssertNoErrors();
    }

    [Fact]
    public void HintButtonGuideUsesAFreeHintOnLevelThree()
    {
        // On level 3 the hint button guide uses a free hint after a few seconds: the progress
        // gains a type 3 entry, the done flag is saved and the balance is unchanged.
        Play(3);
        int balance = CurrencyController.GetBalance();
        Assert.True(Guides.IsShowing(Guide.GuideType.BottomButton));
        Run(4f);
        Assert.Contains("\"type\":3", LevelController.Instance.GetLevelProgress()[0]);
        Assert.True(CPlayerPrefs.GetBool("done_hint_guide"));
        Assert.False(Guides.IsShowing(Guide.GuideType.BottomButton));
        Assert.Equal(balance, CurrencyController.GetBalance());
        // Once the guide is done, asking to show it again does nothing.
        WordRegion.instance.ShowHintTipButtonGuide();
        Assert.False(Guides.IsShowing(Guide.GuideType.BottomButton));
        AssertNoErrors();
    }

    // Without a hint used, the tip is due on every combo_miss-th miss in a row, shown on the first
    // due streak and then every period-th; once shown it is off for good.
    [Fact]
    public void HintTipConditionCountsDueStreaks()
    {
        Play(2);
        var condition = new ShowHintTipTriggerCondition();
        var context = new ShowHintTipTriggerContext { comboMiss = 3 };
        // With comboMiss 3, repeated checks give true, false, false, true: the first due streak
        // shows the tip, and with these settings it shows again on every third due streak.
        Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(i => condition.Detect(context)));
        context.comboMiss = 4;
        // A count of 4 is not due. A used hint or the saved disabled flag also blocks the tip,
        // even on a due count.
        Assert.False(condition.Detect(context));
        context = new ShowHintTipTriggerContext { comboMiss = 6, useHintCount = 1 };
        Assert.False(condition.Detect(context));
        CPlayerPrefs.SetBool("hint_tip_disabled", true);
        context.useHintCount = 0;
        Assert.False(condition.Detect(context));
    }
}
