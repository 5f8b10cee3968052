/*
 * Controls a shop button for watching a video ad: ShowButton and HideButton switch its
 * interactability and sprite, and a click plays a sound, disables it, reports analytics and asks
 * the VideoController to play a video.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchAd : MonoBehaviour
{
    public Button watchButton;
    public Sprite onSprite;
    public Sprite offSprite;
    public Text numText;

    public WatchAd()
    {
    }
    public void Start()
    {
        numText.text = "??";
    }

    public void ShowButton()
    {
        watchButton.interactable = true;
        watchButton.image.sprite = this.onSprite;
    }

    public void HideButton()
    {
        watchButton.interactable = false;
        watchButton.image.sprite = this.offSprite;
    }

    public void OnWatchADButtonClick()
    {
        SoundHelper.Button();
        // Blocks repeat clicks until ShowButton runs again.
        HideButton();
        PlatformUtils.ReportEvent("shop_panel", "watch", string.Empty);
        MonoSingleton<VideoController>.Instance.TryLookVideo("shop_panel");
        FirebaseAnalyticsUtil.recordUserBehavior("Store_video_ad");
    }
}
