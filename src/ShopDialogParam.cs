/*
 * Tells the shop dialog where it was opened from through one read-only source string. Shared
 * static instances cover each known entry point, so callers pass these rather than building new
 * ones.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

public class ShopDialogParam : IDialogParam
{
    public string Source {get ; private set; }

    public ShopDialogParam(string source)
    {
        Source = source;
    }

    /// <summary>
    /// DEFAULT's source is the four-letter text "null", not a null reference.
    /// </summary>
    public static readonly ShopDialogParam DEFAULT = new ShopDialogParam("null");
    public static readonly ShopDialogParam HOME = new ShopDialogParam("home");
    public static readonly ShopDialogParam PLAY = new ShopDialogParam("play");
    public static readonly ShopDialogParam REMOVE = new ShopDialogParam("remove");
    public static readonly ShopDialogParam HINT = new ShopDialogParam("hint");
    public static readonly ShopDialogParam DAILY = new ShopDialogParam("daily");
    public static readonly ShopDialogParam TIME_LIMITED = new ShopDialogParam("timeLimited");
    public static readonly ShopDialogParam REVIVE = new ShopDialogParam("revive");
    public static readonly ShopDialogParam TIMI_LIMITED_PASS = new ShopDialogParam("timeLimitedPass");
}
