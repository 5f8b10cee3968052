/*
 * Runs the game's shop, VIP, limited sale and weekly card flows end to end through the GameTest
 * harness. Tests boot the game, press UI buttons, decide each purchase's outcome with Billing.Pay,
 * and then check the balance, the current dialog and CPlayerPrefs. Purchases answer
 * asynchronously, so Failed runs the loop briefly while it listens for paymentFailed, and a null
 * result is how the tests check a success. Sale tests put a server config in the static
 * serverConfig through ServerSale, which installs the handler at once; the service added in the
 * static constructor installs it again whenever serverConfig is set, and Dispose clears it.
 */
using System;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shop, billing (unpaid unless a test calls Billing.Pay), VIP, sales and the weekly card.
public class ShopTests : GameTest
{
    /// <summary>
    /// Besides being the sale's sku, it is also the CPlayerPrefs key the period test writes the
    /// sale's start time under.
    /// </summary>
    const string Sale = "diamond_limited_sale";
    /// <summary>
    /// Stays null until ServerSale runs, so tests that never call it install no config handler.
    /// </summary>
    static string serverConfig;

    // The app's remote config, as its server would send it: the bundled config with a sale of its own.
    static ShopTests() { AndroidDevice.AddService(() => { if (serverConfig != null) Serve(); }); }

    /// <summary>
    /// Returns serverConfig for any argument of the getConfigString call on the emulated activity.
    /// </summary>
    static void Serve() { AndroidDevice.Handle("com.word.puzzle.game.connect.UnityPlayerActivity", "getConfigString", a => serverConfig); }

    /// <summary>
    /// Cleared before the base teardown because a static field outlives the test instance and would
    /// otherwise serve one test's sale to the next.
    /// </summary>
    public override void Dispose() { serverConfig = null; base.Dispose(); }

    /// <summary>
    /// Loads the bundled Configs/Global and swaps its sale node for a single promotion that opens
    /// openedHoursAgo before now and closes closesInHours after now. For example, ServerSale(Sale,
    /// -1, 24) opens an hour in the future, so the sale has not started yet.
    /// </summary>
    static void ServerSale(string sku, double openedHoursAgo, double closesInHours, int level = 1)
    {
        JSONNode config = JSON.Parse(Resources.Load<TextAsset>("Configs/Global").text);
        // The times are written with DateTime's default ToString, the same format the period test
        // uses for the stored start time.
        config["sale"] = JSON.Parse("{\"promotions\": [{\"sku\": \"" + sku + "\", \"level\": " + level + ", \"period\": \"02:00:00\", \"enable\": true, \"start_time\": \""
            + DateTime.Now.AddHours(-openedHoursAgo) + "\", \"end_time\": \"" + DateTime.Now.AddHours(closesInHours) + "\"}]}");
        serverConfig = config.ToString();
        // Installed right away so a config set in the middle of a test takes effect without a new
        // boot.
        Serve();
    }

    // A later launch of the app: a new process, so the home screen's launch checks run again.
    void Relaunch()
    {
        // Static fields survive Boot within one test process, so the flag is set back by
        // reflection; without this, launch checks such as opening the sale dialog would not run on
        // the second boot.
        typeof(HomeController).GetField("isLaunchingApp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Boot();
    }

    /// <summary>
    /// Single throws on zero or several matches, so each call also asserts that the item is unique
    /// in the scene.
    /// </summary>
    static T Item<T>(Func<T, bool> which) where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(which); }

    static Text Label(Dialog dialog, string path) { return dialog.transform.Find(path).GetComponent<Text>(); }

    /// <summary>
    /// A wrong path leaves Find returning null, and the test fails with a null reference rather
    /// than a silent miss.
    /// </summary>
    static void Press(Dialog dialog, string path) { dialog.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    // Runs until billing has answered; gives the sku of a failed payment, or null.
    static string Failed()
    {
        string failed = null;
        // If several failures arrive, the last sku wins.
        Action<AppEvent<string>> listener = e => failed = e.data;
        Reg.EventDispatcher.AddEventListener("paymentFailed", listener);
        // Billing must answer within these 0.3 seconds; an answer after that reads as a success.
        Run(0.3f);
        // Removed so the listener does not stay on the shared dispatcher after this call.
        Reg.EventDispatcher.RemoveEventListener("paymentFailed", listener);
        return failed;
    }

    ShopDialog OpenShop()
    {
        Boot();
        Tap("Home/ShopButton");
        return Assert.IsType<ShopDialog>(CurrentDialog);
    }

    [Fact]
    public void ShopListsOffersVipPacksAndVideoAndAPackAnswersUnpaid()
    {
        OpenShop();
        Assert.Equal("special_offer_1", Item<SpecialOfferItem>(x => true).skuInfo.Pack);
        Assert.Equal(Sale, Item<EventItem>(x => true).skuInfo.Pack);
        Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<ShopItem>().Length);
        Assert.NotNull(Item<WatchAd>(x => true));
        int balance = CurrencyController.GetBalance();
        ShopItem pack = Item<ShopItem>(x => x.skuInfo.Pack == "diamond_tier_1");
        Assert.Equal("$0.99", pack.priceText.text);
        pack.toggleButton.onClick.Invoke();
        // The loading overlay stays up while the payment is pending, and the failure must take it
        // down again with the balance unchanged.
        Assert.True(ScenesController.Instance.IsLoading());
        Assert.Equal("diamond_tier_1", Failed());
        Assert.Equal(balance, CurrencyController.GetBalance());
        Assert.False(ScenesController.Instance.IsLoading());
        Assert.IsType<ShopDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void TheShopsVideoPaysAndOneThatLoadsWhileItIsOpenTurnsItsButtonOn()
    {
        OpenShop();
        int balance = CurrencyController.GetBalance();
        Item<WatchAd>(x => true).watchButton.onClick.Invoke();
        Run(1f);
        Assert.True(CurrencyController.GetBalance() > balance);
        TapIn("MainPanel/CloseButton");
        Run(1f);
        // The video was used up: the shop opens while the next one loads and turns its button on once it has.
        Tap("Home/ShopButton");
        WatchAd watch = Item<WatchAd>(x => true);
        // Half a second lets the next video finish loading after the shop has already opened.
        Run(0.5f);
        Assert.True(watch.watchButton.interactable);
        balance = CurrencyController.GetBalance();
        watch.watchButton.onClick.Invoke();
        Run(1f);
        Assert.True(CurrencyController.GetBalance() > balance);
        AssertNoErrors();
    }

    [Fact]
    public void PaidPackAddsItsDiamondsOnceAndShowsSuccess()
    {
        OpenShop();
        int balance = CurrencyController.GetBalance();
        Billing.Pay("diamond_tier_2");
        Item<ShopItem>(x => x.skuInfo.Pack == "diamond_tier_2").toggleButton.onClick.Invoke();
        Assert.Null(Failed());
        // The balance is checked again after the success dialog closes, which proves the diamonds
        // were added exactly once.
        Assert.Equal(balance + 792, CurrencyController.GetBalance());
        var success = Assert.IsType<PaymentSuccessDialog>(CurrentDialog);
        // The success image itself carries the button that dismisses the dialog.
        success.succeedImage.GetComponent<Button>().onClick.Invoke();
        Run(3f);
        Assert.IsType<ShopDialog>(CurrentDialog);
        Assert.Equal(balance + 792, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    [Fact]
    public void PaidOneTimeOfferIsRecordedAndLeavesTheListForGood()
    {
        ShopDialog shop = OpenShop();
        Billing.Pay("special_offer_1");
        Item<SpecialOfferItem>(x => true).toggleButton.onClick.Invoke();
        Assert.Null(Failed());
        // The SpecialOffers section hides itself once no one-time offer is left, both at once and
        // after the shop is reopened.
        Assert.False(shop.transform.Find("MainPanel/Scroll/Viewport/Content/SpecialOffers").gameObject.activeSelf);
        Assert.Contains("special_offer_1", CPlayerPrefs.GetString("special_offer_records"));
        shop = OpenShop();
        Assert.Empty(PaymentController.Instance.GetAvailableOneTimeOfferSkuInfos());
        Assert.False(shop.transform.Find("MainPanel/Scroll/Viewport/Content/SpecialOffers").gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void VipShowsTheFallbackPriceAndUnpaidStaysOpen()
    {
        Boot();
        Tap("Home/VipEntry");
        var vip = Assert.IsType<VIPDialog>(CurrentDialog);
        // No store price is supplied here, so the label is expected to show this fixed text.
        Assert.Equal("3-day free trial, then $2.99 per week", Label(vip, "PriceText").text);
        Press(vip, "PayButton");
        Assert.Equal("week_card", Failed());
        Assert.Same(vip, CurrentDialog);
        // AndroidDevice.calls records each native call as the class name and method name, which
        // proves the subscription request reached the Android side.
        Assert.Contains("com.word.puzzle.game.connect.UnityPlayerActivity.startSubscription", AndroidDevice.calls);
        AssertNoErrors();
    }

    [Fact]
    public void PaidVipClosesAndTheSubscriberCollectsDailyDiamondsOnce()
    {
        Boot();
        int balance = CurrencyController.GetBalance();
        Tap("Home/VipEntry");
        Dialog vip = CurrentDialog;
        Billing.Pay("week_card");
        Press(vip, "PayButton");
        Assert.Null(Failed());
        Assert.False(vip.IsShowing());
        var daily = Assert.IsType<DailyDiamondsRewardDialog>(CurrentDialog);
        // A subscriber no longer gets the VIP entry on the home screen.
        Assert.Null(GameObject.Find("Home/VipEntry"));
        Assert.Equal("+300", Label(daily, "BonusText").text);
        Press(daily, "CollectButton");
        Run(0.1f);
        Assert.Equal(balance + 300, CurrencyController.GetBalance());
        Assert.IsType<CollectDiamondsDialog>(CurrentDialog);
        // After four seconds the collect dialog has closed by itself and the balance has not
        // changed, so the daily reward was paid only once.
        Run(4f);
        Assert.Null(CurrentDialog);
        Assert.Equal(balance + 300, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    [Fact]
    public void SaleOpensOnALaterLaunchCountsDownAndOnceBoughtIsDone()
    {
        Boot();
        ServerSale(Sale, 1, 24);
        Relaunch();
        var sale = Assert.IsType<LimitedSaleDialog>(CurrentDialog);
        string time = Label(sale, "MainPanel/TimeText").text;
        Run(1.5f);
        // A different text after 1.5 seconds shows the countdown is updating while the dialog is
        // open.
        Assert.NotEqual(time, Label(sale, "MainPanel/TimeText").text);
        Press(sale, "MainPanel/BuyButton");
        Assert.Equal(Sale, Failed());
        Assert.Same(sale, CurrentDialog);
        Press(sale, "MainPanel/CloseButton");
        Tap("Home/PlayButton");
        // Waits up to five seconds for the level screen to show the sale label.
        RunUntil(() => GameObject.Find("Main/SaleLabel") != null, 5f);
        Text label = GameObject.Find("Main/SaleLabel/TimeText").GetComponent<Text>();
        time = label.text;
        Run(1.5f);
        Assert.NotEqual(time, label.text);
        Tap("Main/SaleLabel");
        sale = Assert.IsType<LimitedSaleDialog>(CurrentDialog);
        int balance = CurrencyController.GetBalance();
        Billing.Pay(Sale);
        Press(sale, "MainPanel/BuyButton");
        Assert.Null(Failed());
        Assert.Equal(balance + 3120, CurrencyController.GetBalance());
        Assert.IsType<PaymentSuccessDialog>(CurrentDialog);
        // limited_sale_1 is the tag SaleContext reports for this sale; once it is set, SaleContext
        // is cleared and CheckSaleConditions refuses the sale.
        Assert.True(CPlayerPrefs.GetBool("limited_sale_1"));
        Assert.Null(GameObject.Find("Main/SaleLabel"));
        Assert.Null(SaleController.Instance.SaleContext);
        Assert.False(SaleController.Instance.CheckSaleConditions(true));
        AssertNoErrors();
    }

    [Fact]
    public void RemoveAdsPromptOpensTheShopForRemovingAds()
    {
        Boot();
        DialogController.Instance.ShowDialog(Dialog.DialogType.RemoveAdDialog);
        Tap("RemoveAdDialog(Clone)/BgImage/GoButton");
        Assert.Same(ShopDialogParam.REMOVE, Assert.IsType<ShopDialog>(CurrentDialog).dialogParam);
        AssertNoErrors();
    }

    static void SaveCard(double daysAgo, params int[] received)
    {
        // daysAgo sets the card's start time, and received lists the day indexes already
        // collected, with day 0 being the start day.
        CardRecord card = CardRecord.Create("week_card", "weekly_card", 300, DateTime.Now.AddDays(-daysAgo));
        card.ReceivedDays.AddRange(received);
        // CardController reads card_records when the game boots, so SaveCard must run before Boot.
        CPlayerPrefs.SetString("card_records", card.Format());
    }

    [Fact]
    public void CardHolderCollectsTodayOnce()
    {
        // A start 1.5 days ago makes today day 1, with day 0 already taken.
        SaveCard(1.5, 0);
        Boot();
        int balance = CurrencyController.GetBalance();
        Tap("Home/WeeklyCardButton");
        var card = Assert.IsType<WeeklyCardDialog>(CurrentDialog);
        Assert.True(card.collectButton.interactable);
        Tap("WeeklyCardDialog(Clone)/MainPanel/CollectButton");
        Assert.False(card.collectButton.interactable);
        // Calling collect a second time after the button turned off must still leave the balance
        // at +300.
        card.OnCollectClicked();
        Run(3f);
        Assert.Equal(balance + 300, CurrencyController.GetBalance());
        // The record now ends with days 0 and 1 as received.
        Assert.EndsWith("#0-1", CPlayerPrefs.GetString("card_records"));
        AssertNoErrors();
    }

    [Fact]
    public void CardDaysGoInOrderWithinSevenDaysAndAnExpiredCardIsGoneUntilRenewed()
    {
        CardRecord card = CardRecord.Create("week_card", "weekly_card", 300, DateTime.Now);
        card.ReceivedDays.AddRange(new[] { 0, 2 });
        // With days 0 and 2 taken, day 1 is refused because a later day was already used, day 2 is
        // refused as a repeat, day 3 is allowed, and day 7 falls outside the seven days 0 to 6.
        Assert.False(card.CanReceive(1));
        Assert.False(card.CanReceive(2));
        Assert.True(card.CanReceive(3));
        Assert.False(card.CanReceive(7));
        // A start 7.5 days ago is past the seven days, so the card has expired and its button is
        // hidden.
        SaveCard(7.5, 0, 1, 2);
        Boot();
        Assert.Null(CardController.Instance.GetActiveCardRecord());
        Assert.Null(GameObject.Find("Home/WeeklyCardButton"));
        Billing.Pay("week_card");
        PaymentController.Instance.BuySubscription("week_card");
        Assert.Null(Failed());
        // Buying the card again starts a fresh record with no days received.
        Assert.Empty(CardController.Instance.GetActiveCardRecord().ReceivedDays);
    }

    [Fact]
    public void SaleNeedsItsWindowItsLevelAndNoTagAndChristmasHasItsOwnDialog()
    {
        Boot();
        SaleController sales = SaleController.Instance;
        ServerSale(Sale, -1, 24);
        // A start one hour ahead means the sale's window has not opened.
        Assert.False(sales.CheckSaleConditions(true));
        ServerSale(Sale, 1, 24, 5);
        Assert.False(sales.CheckSaleConditions(false));
        Assert.True(sales.CheckSaleConditions(true));
        Assert.Equal("limited_sale_1", sales.SaleContext.tag);
        CPlayerPrefs.SetBool("limited_sale_1", true);
        // Marking the tag as bought blocks the same sale from being offered again.
        Assert.False(sales.CheckSaleConditions(true));
        ServerSale("diamond_christmas_sale", 1, 24);
        // The Christmas sku passes even though limited_sale_1 is set, so it is checked under a
        // different tag.
        Assert.True(sales.CheckSaleConditions(true));
        sales.TryOpenSaleDialog();
        Assert.IsType<ChristmasSaleDialog>(CurrentDialog);
        Press(CurrentDialog, "MainPanel/CloseButton");
        Run(0.5f);
        Tap("Home/ShopButton");
        Assert.Equal("diamond_christmas_sale", Item<EventItem>(x => true).skuInfo.Pack);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CardItem>());
        AssertNoErrors();
    }

    [Fact]
    public void ALaterLaunchEndsASaleStartedMoreThanAPeriodAgo()
    {
        Boot();
        ServerSale(Sale, 5, 24);
        // The stored start is three hours ago, longer than the two-hour period, so the relaunch
        // ends the sale: no dialog opens and its tag is marked as done.
        CPlayerPrefs.SetString(Sale, DateTime.Now.AddHours(-3).ToString());
        Relaunch();
        Assert.Null(CurrentDialog);
        Assert.True(CPlayerPrefs.GetBool("limited_sale_1"));
    }
}
