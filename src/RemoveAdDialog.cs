/*
 * Offers ad removal in a panel that fades in and springs up to full size. The Go button closes it
 * and opens the shop over the current dialog with the remove source. The close button only
 * dismisses it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class RemoveAdDialog : Dialog
{
    public CanvasGroup canvasGroup;

    private GameObject panel;

    void Awake()
    {
        this.springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        PlatformUtils.ReportEvent("shop_remove", "show_remove", string.Empty);
        SoundHelper.Open();

        panel = transform.Find("BgImage").gameObject;

        panel.transform.Find("GoButton").GetComponent<Button>().onClick.AddListener(() => OnGoButtonClick());
        panel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => OnCloseButtonClick());

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        this.springAction.OnUpdate = OnTweenCallback;
        // Scale springs from 0.8 to 1 and is applied to x and y only, so z stays at 1.
        this.springAction.SetCurrentAndEndValue(0.8f, 1f, true);
    }

    private void OnTweenCallback(Spring spring)
    {
        float scale = spring.GetCurrentValue();
        this.panel.transform.localScale = new Vector3(scale, scale, 1);
    }

    private void OnGoButtonClick()
    {
        SoundHelper.Button();
        Close();
        // Passing REMOVE gives the shop the source string "remove", which tells it where the
        // request came from.
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.OVER_CURRRENT, ShopDialogParam.REMOVE);
    }

    private void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
    }
}
