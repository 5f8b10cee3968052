// Stand-in for the gift-code server the Android app asks through UnityPlayerActivity.verifyGiftCode
// (no server on .NET): every code is refused, answered a frame later with
// OnGiftCodeVerificationCallback({"code":201,"msg":"Invalid gift code."}) to the object holding the
// game's GameMaster.
using System.Linq;
using UnityEngine;

static class GiftCode
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { AndroidDevice.AddService(Install); }

    static void Install()
    {
        AndroidDevice.Handle("com.word.puzzle.game.connect.UnityPlayerActivity", "verifyGiftCode", args =>
        {
            GameObject master = GameObject.SceneObjects().FirstOrDefault(g => g.components.Any(c => c.GetType().Name == "GameMaster"));
            if (master != null) AndroidDevice.UnitySendMessage(master.name, "OnGiftCodeVerificationCallback", "{\"code\":201,\"msg\":\"Invalid gift code.\"}");
            return null;
        });
    }
}
