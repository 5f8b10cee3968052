// Stand-in for the Android app's Google Play billing behind UnityPlayerActivity (no store on .NET):
// a purchase (buyDiamonds) or subscription (startSubscription) answers unpaid a frame later, with
// PaymentFailure(sku) sent to the object that holds the game's PaymentController; store prices
// (getSkuPrice) are unknown (null) and no subscription is held. Only a test's own Billing.Pay(sku)
// makes the next request for that sku answer PaymentSuccess(sku); a paid subscription is then held.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Billing
{
    const string Activity = "com.word.puzzle.game.connect.UnityPlayerActivity";
    static readonly HashSet<string> toPay = new HashSet<string>();
    static bool subscribed;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { AndroidDevice.AddService(Install); }

    // For tests only: the next purchase or subscription of sku is paid.
    public static void Pay(string sku) { toPay.Add(sku); }

    static void Install()
    {
        toPay.Clear();
        subscribed = false;
        AndroidDevice.Handle(Activity, "buyDiamonds", args => Answer((string)args[0], false));
        AndroidDevice.Handle(Activity, "startSubscription", args => Answer((string)args[0], true));
        AndroidDevice.Handle(Activity, "isWeeklyCardAvailable", args => subscribed);
        AndroidDevice.Handle(Activity, "isSubscriptionAvailable", args => subscribed);
    }

    static object Answer(string sku, bool subscription)
    {
        bool paid = toPay.Remove(sku);
        if (paid && subscription) EngineLoop.Later(() => subscribed = true);
        GameObject payment = GameObject.SceneObjects().FirstOrDefault(g => g.components.Any(c => c.GetType().Name == "PaymentController"));
        if (payment != null) AndroidDevice.UnitySendMessage(payment.name, paid ? "PaymentSuccess" : "PaymentFailure", sku);
        return null;
    }
}
