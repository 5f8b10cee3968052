using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fixed home entry for one play mode (the daily challenge); HomeButtonItem is its scroll-grid
/// twin. The owner decides locked or normal; a daily entry gets a DailyCountDown that does so
/// and shows the time left in the title.
/// </summary>
public class PlayModeItem : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image lockMask;
    [SerializeField] private Image lockIcon;
    [SerializeField] private Text lockText;
    [SerializeField] private Text titleText;

    public PlayModeEntryInfo EntryInfo { get; protected set; }

    public void SetInfo(PlayModeEntryInfo info)
    {
        EntryInfo = info;
        SetTitleText(null);
        if (info == null)
            return;

        Sprite sprite = null;
        // The downloaded sprite wins over the theme sprite; with neither the view's own art stays.
        if (!string.IsNullOrEmpty(info.BgURL))
            MonoSingleton<DownloadController>.Instance.TryGetSprite(info.BgURL, out sprite);
        if (sprite == null && null != HomeThemeProvider.Instance)
            sprite = HomeThemeProvider.Instance.GetPlayModeSprite(info.Type);
        if (sprite != null && null != backgroundImage)
            backgroundImage.sprite = sprite;

        if (info.Type == PlayMode.Daily && null == GetComponent<DailyCountDown>())
            gameObject.AddComponent<DailyCountDown>();
    }

    public void SetButtonNormal()
    {
        SetLocked(false);
        if (null != lockText)
            lockText.text = null;
    }

    public void SetButtonDisabled()
    {
        SetLocked(true);
        if (null != lockText && EntryInfo != null)
            lockText.text = EntryInfo.LockText;
    }

    /// <summary>
    /// Null or empty hides the title; the daily countdown writes the time left here each frame.
    /// </summary>
    public void SetTitleText(string text)
    {
        if (null == titleText)
            return;
        titleText.text = text;
        titleText.gameObject.SetActive(!string.IsNullOrEmpty(text));
    }

    private void SetLocked(bool locked)
    {
        if (null != lockMask)
            lockMask.gameObject.SetActive(locked);
        if (null != lockIcon)
            lockIcon.gameObject.SetActive(locked);
        if (null != lockText)
            lockText.gameObject.SetActive(locked);
    }
}
