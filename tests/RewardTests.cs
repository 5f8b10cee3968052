/*
 * Drives the game through the GameTest helpers (Boot, Tap, TapIn, Run, RunUntil) to check that
 * each reward path credits its diamonds or hints exactly once. The paths covered are the login
 * reward, daily win, free hint video, lucky spin, ad reward dialog, level clear bonus, shop video,
 * revives, mystery gift, newbie pack, notification guide, float video and ad calls. Each test
 * first sets up state by booting, seeding saves or prefs and registering AndroidDevice handlers
 * that answer native calls. It then taps UI paths and advances game time. Assertions read
 * CurrencyController balances, the "dialog …" lines in GameHost.Log and the native calls recorded
 * in AndroidDevice.calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rewarded videos and the reward dialogs, against the video stand-in (stubs/Device/Video.cs).
public class RewardTests : GameTest
{
    /// <summary>
    /// Class names used both to register AndroidDevice handlers and to match entries in
    /// AndroidDevice.calls, which are recorded as class name plus "." plus method.
    /// </summary>
    const string Activity = "com.word.puzzle.game.connect.UnityPlayerActivity", AdBridge = "com.word.puzzle.game.connect.adbridge.AdBridge";

    /// <summary>
    /// GameObject.Find returns only active objects, so "not shown" covers both a deactivated object
    /// and a missing one.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    void Play()
    {
        Boot();
        Tap("Home/PlayButton");
        // Waits up to 5 seconds for the main scene to be active with no load in progress, then
        // runs one more second so the level's UI is in place before any tap.
        RunUntil(() => SceneManager.GetActiveScene().name == SceneHelper.MAIN && !ScenesController.Instance.IsSceneLoading, 5f);
        Run(1f);
    }

    // Hints given for free ("hintSucceed" with no cost) from now on.
    static Func<int> CountFreeHints()
    {
        // The count lives in this closure, so each call starts its own count at zero and the
        // returned delegate reads its current value when invoked.
        int n = 0;
        Reg.EventDispatcher.AddEventListener<AppEvent<int, WordAnswer>>("hintSucceed", e => { if (e.first == 0) n++; });
        return () => n;
    }

    // A later launch, in a new process on the same save, where the app grants a welcome-back reward
    // (the shipped sale, which would stand in its way, already bought).
    void Relaunch(int loginDiamonds)
    {
        Boot();
        CPlayerPrefs.SetBool("limited_sale_1", true);
        // Sets the private static flag through reflection so the following Launch is handled as an
        // app start; the welcome-back path checked below depends on it.
        typeof(HomeController).GetField("isLaunchingApp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Launch();
        // Every getLoginRewardDiamond call is answered with loginDiamonds, which is the amount the
        // dialog offers.
        AndroidDevice.Handle(Activity, "getLoginRewardDiamond", a => loginDiamonds);
        // Waits up to 6 seconds for the login reward dialog, then gives it half a second so its
        // buttons can be tapped.
        RunUntil(() => CurrentDialog is LoginRewardDialog, 6f);
        Run(0.5f);
    }

    [Fact]
    public void LoginRewardOnALaterLaunchCreditsThePlainAmountOnClaim()
    {
        Relaunch(50);
        // Only two dialog entries may appear, in this order, so no other dialog opened before the
        // login reward.
        Assert.Equal(new[] { "dialog HomeLoadingDialog", "dialog LoginRewardDialog" }, GameHost.Log.Where(l => l.StartsWith("dialog")));
        Assert.Contains(Activity + ".recordWelcomeBack", AndroidDevice.calls);
        int balance = CurrencyController.GetBalance();
        TapIn("MainPanel/ClaimButton");
        Run(3f);
        // With Relaunch(50), the claim adds exactly 50, and the diamonds pass through the collect
        // dialog.
        Assert.Equal(balance + 50, CurrencyController.GetBalance());
        Assert.Contains("dialog CollectDiamondsDialog", GameHost.Log);
        AssertNoErrors();
    }

    [Fact]
    public void LoginRewardVideoCreditsTheMultipliedAmountOnce()
    {
        Relaunch(50);
        int balance = CurrencyController.GetBalance();
        TapIn("MainPanel/WatchADButton");
        // No game time runs between the tap and this check, so the video pays at once: 150 for a
        // 50 offer.
        Assert.Equal(balance + 150, CurrencyController.GetBalance());
        TapIn("MainPanel/ClaimButton");
        Run(3f);
        // Claiming after the video must not pay again, so the balance stays at +150.
        Assert.Equal(balance + 150, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    [Fact]
    public void LoginRewardVideoClosedBeforeItPaysCreditsThePlainAmount()
    {
        Relaunch(50);
        int balance = CurrencyController.GetBalance();
        // CloseVideosEarly makes videos close before they pay, so the dialog falls back to the
        // plain 50.
        CloseVideosEarly();
        TapIn("MainPanel/WatchADButton");
        Run(3f);
        Assert.Equal(balance + 50, CurrencyController.GetBalance());
        Assert.Contains("dialog CollectDiamondsDialog", GameHost.Log);
        AssertNoErrors();
    }

    static DailyRewardDialog WinDaily()
    {
        // The cast below assumes a win opens the daily dialog within half a second; any other
        // dialog fails the test with a cast error.
        RewardsController.Instance.GameOver(DailyRewardType.Win);
        Run(0.5f);
        return (DailyRewardDialog)CurrentDialog;
    }

    [Fact]
    public void DailyWinCreditsTodaysAmountAndItsVideoExtraOnceThenContinuesToTheLevel()
    {
        Boot();
        int balance = CurrencyController.GetBalance();
        DailyRewardDialog daily = WinDaily();
        // On a fresh save the win credits 80 as soon as the dialog is up, before any button is
        // touched.
        Assert.Equal(balance + 80, CurrencyController.GetBalance());
        // The countdown to the next puzzle starts just under twelve hours, which is why only the
        // "11:59:" prefix is checked.
        Assert.StartsWith("Next puzzle begins in 11:59:", daily.infoText.text);
        Assert.Equal("+ 100", daily.rewardText.text);
        TapIn("BgImage/WatchADButton");
        Run(2f);
        // The video extra shown as "+ 100" is added on top of the 80, giving 180, and the hidden
        // watch button keeps it from being paid twice.
        Assert.Equal(balance + 180, CurrencyController.GetBalance());
        Assert.False(daily.watchADButton.gameObject.activeSelf);
        TapIn("BgImage/ContinueButton");
        RunUntil(() => SceneManager.GetActiveScene().name == SceneHelper.MAIN, 5f);
        AssertNoErrors();
    }

    [Fact]
    public void DailyRewardBeforeTheNextPuzzleCountsDownInRealTime()
    {
        Boot();
        WinDaily();
        // Moves to level ordinal 7 after the win; the second Boot then opens the daily dialog from
        // home while the next puzzle is still locked.
        LevelController.Instance.SetCurrentLevelOrdinal(7);
        Boot();
        Tap("Home/DailyButton");
        Run(0.5f);
        var daily = (DailyRewardDialog)CurrentDialog;
        TimeSpan before = TimeSpan.Parse(daily.continueText.text);
        Run(3f);
        // The continue text parses as a TimeSpan; after 3 seconds of game time it has dropped by 3
        // seconds, rounded to absorb frame timing.
        Assert.Equal(3, (int)Math.Round((before - TimeSpan.Parse(daily.continueText.text)).TotalSeconds));
        TapIn("BgImage/ContinueButton");
        // While the countdown runs, Continue leaves the same daily dialog open.
        Assert.Same(daily, CurrentDialog);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(6, 13, 7, 400)]
    [InlineData(7, 13, 1, 80)]
    [InlineData(3, 40, 1, 80)]
    public void StreakDayFollowsTheLastWin(int streak, int hoursAgo, int day, int credit)
    {
        // The streak and the time of the last win are saved before Boot so the app reads them on
        // start. Case 1: streak 6, won 13 hours ago, gives day 7 and 400. Case 2: streak 7, same
        // gap, wraps to day 1 and 80. Case 3: streak 3, won 40 hours ago, restarts at day 1 and
        // 80.
        CacheUtil<DailyChallengeRewardInfo>.Save(new DailyChallengeRewardInfo { continuousReward = streak, lastWinTime = DateTime.Now.AddHours(-hoursAgo) }, "/dailyreward.dat");
        Boot();
        int balance = CurrencyController.GetBalance();
        DailyRewardDialog daily = WinDaily();
        Assert.Equal(day, RewardsController.Instance.GetContinuousReward());
        Assert.Equal(balance + credit, CurrencyController.GetBalance());
        // Only the item for the resulting day carries the active background sprite.
        Assert.Same(daily.activeBgSprite, daily.transform.Find("BgImage/BackgroundImage/Item" + day + "/BgImage").GetComponent<Image>().sprite);
    }

    [Fact]
    public void FreeHintVideoOpensTheCollectDialogThatCreditsItsDiamondsOnce()
    {
        Play();
        int balance = CurrencyController.GetBalance(), watches = -1;
        // Records the data of the last watch-counter event; -1 means none was raised.
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>(EventName.ADJUST_COUNTER_ON_WATCHING, e => watches = e.data);
        Tap("Main/FreeHintButton");
        Assert.IsType<FreeHintDialog>(CurrentDialog);
        TapIn("BgImage/WatchVideoButton");
        // The counter reaches 1 straight from the tap, with no frame run in between.
        Assert.Equal(1, watches);
        Run(0.2f);
        Assert.IsType<FreeHintCollectDialog>(CurrentDialog);
        Assert.Equal("+20", CurrentDialog.transform.Find("BgImage/AddText").GetComponent<Text>().text);
        TapIn("BgImage/CollectButton");
        Run(3f);
        Assert.Equal(balance + 20, CurrencyController.GetBalance());
        // After the reward is collected the free hint button is no longer active.
        Assert.False(Shown("Main/FreeHintButton"));
        AssertNoErrors();
    }

    [Fact]
    public void FreeHintCheckMarkSwitchesTheDialogOffSoTheButtonPlaysTheVideo()
    {
        Play();
        Tap("Main/FreeHintButton");
        // Ticking the check mark before watching turns the intro dialog off for later taps.
        TapIn("BgImage/CheckButton");
        TapIn("BgImage/WatchVideoButton");
        Run(0.2f);
        // Play boots again, and the assertion below only holds if the log then covers this second
        // session, in which the tap goes straight to the collect dialog.
        Play();
        Tap("Main/FreeHintButton");
        Run(0.2f);
        Assert.IsType<FreeHintCollectDialog>(CurrentDialog);
        Assert.DoesNotContain("dialog FreeHintDialog", GameHost.Log);
        AssertNoErrors();
    }

    [Fact]
    public void FreeHintButtonStaysHiddenWhileNoVideoLoads()
    {
        Boot();
        // Every load request is answered with null, so no rewarded video ever becomes available
        // and the button has nothing to offer.
        AndroidDevice.Handle(AdBridge, "loadRewardedVideo", a => null);
        Tap("Home/PlayButton");
        Run(3f);
        Assert.False(Shown("Main/FreeHintButton"));
        AssertNoErrors();
    }

    /// <summary>
    /// Sends "QZ" as an ended word entry with two indices and runs one frame; the lucky spin tests
    /// count each call as one miss.
    /// </summary>
    static void Miss() { Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int[]>("operationEnded", "QZ", new[] { 0, 1 })); GameHost.Frame(); }

    // Taps the wheel to stop and runs until it rests on its result, which it shows in the result
    // container, or hands a gem result to the ad-reward dialog.
    static string Spin()
    {
        var spin = (LuckySpinDialog)CurrentDialog;
        TapIn("Panel/TapButton");
        // A gem result leaves the spin dialog for the ad reward dialog, so the wait ends on
        // whichever comes first: a dialog change, or a result child. A dialog change returns null;
        // otherwise the child's name is returned without the "(Clone)" suffix Unity adds to
        // instances.
        RunUntil(() => CurrentDialog != spin || spin.resultContainer.childCount > 0, 5f);
        return CurrentDialog != spin ? null : spin.resultContainer.GetChild(0).name.Replace("(Clone)", "");
    }

    [Fact]
    public void LuckySpinButtonAppearsAfterMissesInARowAndTheFirstSpinGivesAFreeHint()
    {
        Play();
        for (int i = 0; i < 5; i++) Miss();
        // Five misses in a row are not enough, while ten are.
        Assert.False(Shown("Main/LuckySpinButton"));
        for (int i = 0; i < 5; i++) Miss();
        Assert.True(Shown("Main/LuckySpinButton"));
        Func<int> freeHints = CountFreeHints();
        int balance = CurrencyController.GetBalance();
        Tap("Main/LuckySpinButton");
        // The first spin on a save always lands on Hint.
        Assert.Equal("Hint", Spin());
        TapIn("Panel/SpinButton");
        Run(1f);
        // Collecting the hint gives one free hint (cost 0) and no diamonds.
        Assert.Equal(1, freeHints());
        Assert.Equal(balance, CurrencyController.GetBalance());
        Assert.False(UserStrategy.IsFirstLuckySpin());
        AssertNoErrors();
    }

    [Fact]
    public void LuckySpinPaysWhatItDrew()
    {
        Play();
        // Marks the first spin as done so draws are no longer forced to Hint.
        UserStrategy.MarkSpinned();
        Func<int> freeHints = CountFreeHints();
        for (int i = 0; i < 6; i++)
        {
            int balance = CurrencyController.GetBalance(), hints = freeHints(), paid = 0;
            // The dialog is reopened on each of the six rounds, since every round closes all
            // dialogs at its end.
            DialogController.Instance.ShowDialog(Dialog.DialogType.LuckySpinDialog, DialogShow.OVER_CURRRENT);
            string result = Spin();
            if (result == null)
            {
                var ad = (AdRewardDialog)CurrentDialog;
                // A gem draw opens the ad dialog with a base of 10, 20 or 100, and the amount
                // expected is the one shown for watching the video.
                Assert.Contains(ad.diamondText.text, new[] { "10", "20", "100" });
                paid = int.Parse(ad.adDiamondText.text);
                TapIn("MainPanel/WatchButton");
            }
            else
            {
                // Result names map to diamonds: Small 10, Medium 20, Large 100; any other result
                // pays none.
                paid = result == "Small" ? 10 : result == "Medium" ? 20 : result == "Large" ? 100 : 0;
                TapIn("Panel/SpinButton");
            }
            Run(3f);
            Assert.Equal(balance + paid, CurrencyController.GetBalance());
            Assert.Equal(hints + (result == "Hint" || result == "AdHint" ? 1 : 0), freeHints());
            // List.Remove returns whether the call was present and removes it, so each round
            // checks for its own buyDiamonds call only.
            Assert.Equal(result == "Purchase", AndroidDevice.calls.Remove(Activity + ".buyDiamonds"));
            // Closes whatever dialogs are left, failing if five closes do not empty the stack.
            for (int open = 0; CurrentDialog != null; open++)
            {
                Assert.True(open < 5, "dialogs do not close");
                CurrentDialog.Close();
            }
        }
        AssertNoErrors();
    }

    [Theory]
    [InlineData("MainPanel/ClaimButton", true, 10)]
    [InlineData("MainPanel/CloseButton", true, 10)]
    [InlineData("MainPanel/WatchButton", true, 60)]
    [InlineData("MainPanel/WatchButton", false, 10)]
    public void AdRewardDialogPaysThePlainOrTheMultipliedSpinWinOnce(string button, bool videoLoaded, int paid)
    {
        Play();
        // Loading the lucky spin ad first decides whether Watch can actually play a video.
        if (videoLoaded) AppHintRewardAd.LuckySpinAd.LoadAd();
        Run(0.1f);
        int balance = CurrencyController.GetBalance();
        // With 10 and 6, Claim and Close pay 10, Watch with a loaded video pays 60, and Watch with
        // no video falls back to 10.
        DialogController.Instance.ShowDialog(Dialog.DialogType.AdRewardDialog, DialogShow.OVER_CURRRENT, new AdRewardDialogParam(10, 6, LuckySpinResult.DiamondPackSmall));
        TapIn(button);
        Run(3f);
        Assert.Equal(balance + paid, CurrencyController.GetBalance());
        Assert.Contains("dialog CollectDiamondsDialog", GameHost.Log);
        AssertNoErrors();
    }

    static void Solve()
    {
        // The answer keys are copied into a list first, so the dictionary is not being enumerated
        // while events are handled. Each word is then sent as a finished answer, half a second
        // apart.
        foreach (string word in LevelController.Instance.GetLevelInfo(GameState.currentChapter, GameState.currentLevel).answerInfos.Keys.ToList())
        {
            Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int[]>("operationEnded", word, new int[0]));
            Run(0.5f);
        }
    }

    [Fact]
    public void LevelClearVideoBonusCreditsItsDiamondsOnce()
    {
        Boot();
        // Level ordinal 3 is set before Play so the level that gets solved offers the video bonus
        // on clear.
        LevelController.Instance.SetCurrentLevelOrdinal(3);
        Play();
        Solve();
        Run(3f);
        int balance = CurrencyController.GetBalance();
        TapIn("WatchButton");
        Run(3f);
        // The bonus pays 25 once and closes every dialog.
        Assert.Equal(balance + 25, CurrencyController.GetBalance());
        Assert.Null(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void ShopVideoSlotCreditsTheFreeHintRewardOnce()
    {
        Play();
        int balance = CurrencyController.GetBalance();
        Tap("Main/CoinGroup");
        Tap("ShopDialog(Clone)/MainPanel/Scroll/Viewport/Content/Items/WatchAd(Clone)");
        Run(1f);
        // The shop's video slot pays the same 25 as the free hint reward in
        // FreeHintRewardShrinksWithEachQuickWatch.
        Assert.Equal(balance + 25, CurrencyController.GetBalance());
        Assert.True(Shown("ShopDialog(Clone)/RewardImage"));
        AssertNoErrors();
    }

    [Fact]
    public void RevivesContinueOnceAfterTheirVideo()
    {
        Boot();
        // Both revive ads are loaded before the dialogs open, so their watch buttons play at once.
        AppHintRewardAd.ReviveAd.LoadAd();
        AppHintRewardAd.NewModeReviveAd.LoadAd();
        Run(0.1f);
        int resets = 0, continues = 0;
        Reg.EventDispatcher.AddEventListener<AppEvent>("timeLimitedResetTimer", e => resets++);
        DialogController.Instance.ShowDialog(Dialog.DialogType.SecondChanceDialog, DialogShow.OVER_CURRRENT);
        TapIn("BgImage/WatchVideoButton");
        Run(1f);
        var param = new ModeContinueDialogParam { score = 5, from = "mole_mode" };
        // The callback counts only continues whose param says isContinue, so a declined continue
        // would leave the count at zero.
        param.callback = () => { if (param.isContinue) continues++; };
        DialogController.Instance.ShowDialog(Dialog.DialogType.ModeContinueDialog, DialogShow.OVER_CURRRENT, param);
        TapIn("Panel/ModeContinue");
        Run(1f);
        Assert.Equal(1, resets);
        Assert.Equal(1, continues);
        // The mole-mode continue is recorded in prefs as already shown.
        Assert.True(CPlayerPrefs.GetBool("is_mole_show_continue"));
        Assert.Null(CurrentDialog);
        AssertNoErrors();
    }

    // The app's remote config: the bundled one with this device listed for the mystery gift.
    static void ServeMysteryGiftToThisDevice()
    {
        // Reads the private static device id through reflection, then adds it to the empty uuids
        // list in the bundled config text. If the text does not contain exactly "\"uuids\": []",
        // it is served unchanged.
        string uuid = (string)typeof(PlatformUtils).GetField("androidUuid", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string text = Resources.Load<TextAsset>("Configs/Global").text.Replace("\"uuids\": []", "\"uuids\": [\"" + uuid + "\"]");
        AndroidDevice.Handle(Activity, "getConfigString", a => text);
    }

    [Fact]
    public void MysteryGiftForThisDeviceOpensOnceInALevelAndCreditsOnClaim()
    {
        Boot();
        ServeMysteryGiftToThisDevice();
        int balance = CurrencyController.GetBalance();
        Tap("Home/PlayButton");
        // The gift opens on entering a level, within 5 seconds.
        RunUntil(() => CurrentDialog is MysteryGiftDialog, 5f);
        Assert.Equal("Mystery Gift", ((MysteryGiftDialog)CurrentDialog).title.text);
        TapIn("BgImage/ClaimButton");
        Run(3f);
        Assert.Equal(balance + 100, CurrencyController.GetBalance());
        Boot();
        ServeMysteryGiftToThisDevice();
        Tap("Home/PlayButton");
        Run(3f);
        // After another Boot with the same config the gift does not open again, so the claim
        // persists in the save.
        Assert.DoesNotContain("dialog MysteryGiftDialog", GameHost.Log);
        AssertNoErrors();
    }

    [Fact]
    public void NewbiePackOpensOnTheFifthHintTapAndIsClaimedOnce()
    {
        Play();
        // The extra 1000 diamonds make sure every hint tap can be paid for.
        CurrencyController.ChangeBalanceBy(1000);
        int hintsTapped = 0;
        // Taps hint up to five times and fails if no gift pack has opened by then.
        while (!(CurrentDialog is MysteryGiftDialog))
        {
            Assert.True(++hintsTapped <= 5, "no gift pack");
            Tap("Main/HintButton");
            Run(1.2f);
        }
        Assert.Equal(5, hintsTapped);
        int balance = CurrencyController.GetBalance();
        TapIn("BgImage/CloseButton");
        Run(3f);
        // Even the close button credits the pack's 60 diamonds.
        Assert.Equal(balance + 60, CurrencyController.GetBalance());
        Assert.True(CPlayerPrefs.GetBool("newbie_gift_pack"));
        // Sets the tap count back to one short of the trigger; with the pack already claimed, the
        // next tap opens nothing.
        CPlayerPrefs.SetInt("hint_clicks", 4);
        Tap("Main/HintButton");
        Run(1.2f);
        Assert.Null(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void NotificationGuideClaimCreditsItsDiamondsAndCountsThemUp()
    {
        Boot();
        int balance = CurrencyController.GetBalance();
        DialogController.Instance.ShowDialog(Dialog.DialogType.NotificationGuideDialog, DialogShow.OVER_CURRRENT);
        TapIn("MainPanel/ClaimButton");
        var collect = (CollectDiamondsDialog)CurrentDialog;
        Assert.Equal(balance + 200, CurrencyController.GetBalance());
        // The balance gains the 200 at once, while the collect dialog's label still shows the old
        // balance.
        Assert.Equal(balance.ToString(), collect.coinGroup.amountLabel.text);
        RunUntil(() => collect.coinGroup.amountLabel.text != balance.ToString(), 3f);
        // Part way through the count-up, the label shows a value strictly between the old and the
        // new balance.
        Assert.InRange(int.Parse(collect.coinGroup.amountLabel.text), balance + 1, balance + 199);
        Run(2f);
        Assert.Equal((balance + 200).ToString(), collect.coinGroup.amountLabel.text);
        Assert.Null(CurrentDialog);
        AssertNoErrors();
    }

    /// <summary>
    /// The first child of the container is the ad; this throws if the container is missing or
    /// empty.
    /// </summary>
    static GameObject FloatVideo() { return GameObject.Find("Main/FloatVideoContainer").transform.GetChild(0).gameObject; }

    [Fact]
    public void FloatVideoIsHiddenWhenTheBridgeHasNoContent()
    {
        Play();
        Assert.False(FloatVideo().activeSelf);
        AssertNoErrors();
    }

    // Boots with an offer from the bridge whose video is served at root, and opens a level.
    void PlayWithFloatVideo(string root)
    {
        Boot();
        // The bridge returns one offer whose video lives at root + "v.mp4", with the title and
        // call-to-action text checked later.
        AndroidDevice.Handle(AdBridge, "getTransferFlowAds",
            a => "{\"offers\":[{\"appId\":172,\"pkg\":\"com.example.cats\",\"videoUrl\":\"" + root + "v.mp4\",\"title\":\"Hello Cats\",\"callToAction\":\"Play Now\"}]}");
        // The remote-config check is true only for the "float_ad" key.
        AndroidDevice.Handle("com.word.puzzle.game.connect.config.RemoteConfigHelper", "isKeyEnable", a => (string)a[0] == "float_ad");
        Tap("Home/PlayButton");
    }

    [Fact]
    public void FloatVideoWhoseDownloadFailsLeavesNoPartFile()
    {
        bool asked = false;
        // The server answers every request with an empty body and records that it was asked.
        string root = Serve(path => { asked = true; return new byte[0]; });
        PlayWithFloatVideo(root);
        string file = DownloadManager.GetLocalFile(root + "v.mp4");
        // Polls up to 300 frames, sleeping 10 ms each, until the request has been made and the
        // temporary download file is gone.
        for (int i = 0; i < 300 && (!asked || System.IO.File.Exists(file + DownloadManager.TMP)); i++)
        {
            GameHost.Frame();
            System.Threading.Thread.Sleep(10);
        }
        // Neither the final file nor its temporary file may remain.
        Assert.False(System.IO.File.Exists(file) || System.IO.File.Exists(file + DownloadManager.TMP));
        AssertNoErrors();
    }

    [Fact]
    public void FloatVideoWithContentFromTheBridgeShowsAtLevelClear()
    {
        string root = Serve(path => new byte[] { 1, 2, 3 });
        PlayWithFloatVideo(root);
        // Polls the same way until the downloaded video is written to its local file.
        for (int i = 0; i < 300 && !System.IO.File.Exists(DownloadManager.GetLocalFile(root + "v.mp4")); i++)
        {
            GameHost.Frame();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(System.IO.File.Exists(DownloadManager.GetLocalFile(root + "v.mp4")));
        Run(2f);
        GameObject ad = FloatVideo();
        Assert.True(ad.activeSelf);
        // The ad is active but at zero scale during play.
        Assert.Equal(Vector3.zero, ad.transform.localScale);
        Assert.Equal("Hello Cats", ad.transform.Find("Title").GetComponent<Text>().text);
        Solve();
        Run(2f);
        // It grows to full scale once the level is solved.
        Assert.Equal(Vector3.one, ad.transform.localScale);
        Tap("Main/FloatVideoContainer/FloatVideoAd(Clone)/CallToAction");
        Assert.Contains("com.word.puzzle.game.connect.util.Utility.openInMarket", AndroidDevice.calls);
        TapIn("ContinueButton");
        // Continuing from the level clear shrinks it back to zero scale.
        Assert.Equal(Vector3.zero, ad.transform.localScale);
        AssertNoErrors();
    }

    [Fact]
    public void ComplimentDiamondsFlyToTheCounterWhichThenCountsUp()
    {
        Play();
        int balance = CurrencyController.GetBalance();
        Text counter = GameObject.Find("Main/CoinGroup").GetComponentInChildren<Text>();
        // Sends the first two answers only, which is enough to earn compliment diamonds without
        // clearing the level.
        foreach (string word in LevelController.Instance.GetLevelInfo(GameState.currentChapter, GameState.currentLevel).answerInfos.Keys.Take(2))
            Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int[]>("operationEnded", word, new int[0]));
        RunUntil(() => CurrencyController.GetBalance() > balance, 3f);
        // The balance has already risen while the counter still shows the old value.
        Assert.Equal(balance.ToString(), counter.text);
        Run(2f);
        Assert.Equal(CurrencyController.GetBalance().ToString(), counter.text);
        AssertNoErrors();
    }

    [Fact]
    public void LevelWinInterstitialAndBannerReachTheApp()
    {
        Boot();
        LevelController.Instance.SetCurrentLevelOrdinal(10);
        Play();
        // Ad config is served only for position 8; every other position gets null.
        AndroidDevice.Handle(AdBridge, "getAdConfig", a => (int)a[0] == 8 ? "{\"position\":8,\"ads\":[{\"ad_network\":4,\"key\":\"b1\"}]}" : null);
        Solve();
        Run(3f);
        TapIn("NoThanks");
        Run(3f);
        // Keeps only interstitial and banner calls and strips everything up to the last dot,
        // leaving the method names in call order.
        string[] ads = AndroidDevice.calls.Where(c => c.EndsWith("Interstitial") || c.EndsWith("Banner")).Select(c => c.Substring(c.LastIndexOf('.') + 1)).ToArray();
        Assert.Equal(new[] { "loadInterstitial", "showBanner", "showInterstitial", "hideBanner", "loadInterstitial" }, ads);
        AssertNoErrors();
    }

    [Theory]
    [InlineData("shop_panel", "video")]
    [InlineData("daily_reward", "bonusVideo")]
    [InlineData("new_mode_reward", "newModeRewardVideo")]
    public void AVideoLoadsOnRequestPlaysOnceAndRewardsTheSourceAskedFor(string source, string slot)
    {
        Boot();
        var heard = new List<string>();
        // Records the slot's Loaded and Closed events, plus Rewarded with the source it carries.
        foreach (string e in new[] { "Loaded", "Closed" }) Reg.EventDispatcher.AddEventListener<AppEvent>(slot + e, x => heard.Add(e));
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>(slot + "Rewarded", x => heard.Add("Rewarded " + x.data));
        VideoController video = VideoController.Instance;
        // The first try finds nothing loaded and returns false; one frame later a video is ready
        // and plays, and an immediate repeat finds none.
        Assert.False(video.TryLookVideo(source));
        GameHost.Frame();
        Assert.True(video.TryLookVideo(source));
        Assert.False(video.TryLookVideo(source));
        Run(0.2f);
        // Event order: loaded, rewarded for the asking source, loaded again, then closed.
        Assert.Equal(new[] { "Loaded", "Rewarded " + source, "Loaded", "Closed" }, heard);
        Assert.False(video.TryLookVideo("unknown"));
    }

    [Fact]
    public void AFailedVideoIsNoLongerLoaded()
    {
        Boot();
        AppHintRewardAd.BonusAd.LoadAd();
        GameHost.Frame();
        Assert.True(AppHintRewardAd.BonusAd.IsLoaded());
        // The failure reaches the bridge as a Unity message carrying the slot name.
        AndroidDevice.UnitySendMessage(AndroidAdBridge.ObjectName, "OnRewardedVideoFailed", "bonus");
        GameHost.Frame();
        Assert.False(AppHintRewardAd.BonusAd.IsLoaded());
    }

    [Fact]
    public void FreeHintRewardShrinksWithEachQuickWatch()
    {
        Boot();
        VideoRewardUtil util = VideoRewardUtil.Instance;
        Assert.Equal(25, util.GetRewardNum());
        // Each load-and-watch pair steps the reward down from 25 through 20, 15, 12, 10 to 8,
        // where it stays at the minimum.
        foreach (int reward in new[] { 20, 15, 12, 10, 8, 8 })
        {
            util.OnFreeHintLoaded();
            util.AdjustCounterOnWatching();
            Assert.Equal(reward, util.GetRewardNum());
        }
        Assert.Equal(8, util.GetFreeHintMinRewardNum());
    }
}
