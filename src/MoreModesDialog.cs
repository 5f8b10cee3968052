/*
 * Shows a scrollable list of extra play modes. On show, the dialog fades in and its "BgImage"
 * panel springs from 0.8 to 1 scale. It also builds one HomeButtonItem per eligible mode returned
 * by the PlayModeController. Items are stacked top to bottom under scrollContent, and the content
 * height is then set to fit them. Closing plays a sound and records an analytics event.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using static Reg;
using UnityEngine;

[RequireComponent(typeof(SpringAction))]
public class MoreModesDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public RectTransform scrollContent;
    public HomeButtonItem itemPrefab;

    private GameObject panel;

    public float paddingTop = 20f;
    public float conentSpacing = 27f;
    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        // The panel is looked up before the spring callback is attached, because OnTweenCallback
        // rescales it on every spring update.
        panel = transform.Find("BgImage").gameObject;
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        // The spring runs from 0.8 to 1, and each value becomes the panel's x and y scale.
        springAction.SetCurrentAndEndValue(0.8f, 1f);
        LoadHomeButtonItems();
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        panel.transform.localScale = new Vector3(value, value, 1);
    }

    private void LoadHomeButtonItems()
    {
       
        List<PlayModeEntryInfo> modes = MonoSingleton<PlayModeController>.Instance.GetAvailableInfos();
        bool isHasKeyword = MonoSingleton<PlayModeController>.Instance.IsHasKeyword();

        List<PlayModeEntryInfo> availableModes = new List<PlayModeEntryInfo>();

        var currentLevel = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal();
        foreach (var mode in modes)
        {
            // The current level and keyword flag are stamped on every entry, including the Play
            // and Daily entries that are skipped just below.
            mode.currentLevel = currentLevel;
            mode.isHasKeyword = isHasKeyword;
            if (mode.Type == PlayMode.Play || mode.Type == PlayMode.Daily)
            {
                continue;
            }

            // Known types are always listed. An Unknown entry is listed only if its background
            // sprite is already cached. On a cache miss, a download starts and the entry is left
            // out of this showing.
            if (mode.Type != PlayMode.Unknown)
            {
                availableModes.Add(mode);
            }
            else
            {
                Sprite bottomSprite = null;
                if (!MonoSingleton<DownloadController>.Instance.TryGetSprite(mode.BgURL, out bottomSprite))
                {
                    MonoSingleton<DownloadController>.Instance.Download(mode.BgURL);
                }

                if (bottomSprite != null)
                {
                    availableModes.Add(mode);
                }
            }
        }

        // Items stack downward from -paddingTop. For example, with two items 100 high, padding 20
        // and spacing 27: item 0 sits at y -20, item 1 at y -147, and the offset ends at -247.
        float positionOffsetY = -paddingTop;
        for (int i = 0; i < availableModes.Count; i++)
        {
            if (i != 0)
            {
                positionOffsetY -= conentSpacing;
            }
            var mode = availableModes[i];
            var newItem = Instantiate<HomeButtonItem>(itemPrefab, scrollContent);
            float height = newItem.GetComponent<RectTransform>().sizeDelta.y;
            newItem.UpdatePosition(new Vector2(0, positionOffsetY));
            newItem.SetElementData(mode, i);
            positionOffsetY -= height;
        }

        // The negated final offset becomes the content height, 247 in the example above, so the
        // scroll view covers every item plus the top padding.
        scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, -positionOffsetY);
    }

    public void OnCloseButtonClicked()
    {
        SoundHelper.Close();
        Close();

        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_close");
    }

}
