/*
 * Shows a bonus popup whose amount comes from the FreeHintCollectDialogParam passed in, fading the
 * canvas in while a spring scales the "BgImage" panel from 0.8 to 1. Collecting starts a flying
 * copy of the diamond icon, plays a sound, and closes the dialog at once. The diamonds are added
 * to the balance and reported only when that flight tween completes, and the copy is then
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class FreeHintCollectDialog : Dialog
{
  public CanvasGroup canvasGroup;

  private FreeHintCollectDialogParam currentParam;
  private GameObject panel;
  private Text addText;

  void Awake()
  {
    springAction = GetComponent<SpringAction>();
  }


  protected override void OnShow()
  {
    base.OnShow();
    currentParam = this.dialogParam as FreeHintCollectDialogParam;

    panel = transform.Find("BgImage").gameObject;
    // Listeners are cleared first so repeated shows of the same instance leave one click handler
    // on the button rather than stacking them.
    panel.transform.Find ("CollectButton").GetComponent<Button>().onClick.RemoveAllListeners();
    panel.transform.Find ("CollectButton").GetComponent<Button>().onClick.AddListener(() => {OnCollectButtonClick();});
    addText = panel.transform.Find ("AddText").GetComponent<Text>();

    AdjustAddText(currentParam.DiamondsBonus);

    canvasGroup.alpha = 0;
    this.canvasGroup.DOFade(1, duration);
    springAction.OnUpdate = OnTweenCallback;
    springAction.SetCurrentAndEndValue(0.8f, 1);


    FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint_popup_show");
  }

  private void OnTweenCallback(Spring spring)
  {
    float current_value = spring.GetCurrentValue();
    panel.transform.localScale = new Vector3(current_value, current_value, 1);
  }


  #region AnimCallback

  private void OnCollectButtonClick()
  {
    PlayCollectAnim();
    SoundHelper.PlaySound("DiamandCollect");
    Close();

    FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint_popup_collect");
  }

  private void OnCloseButtonClick()
  {
    PlayCollectAnim();
    SoundHelper.PlaySound("DiamandCollect");
    Close();
  }

  private void OnEscapeButtonClick()
  {
    PlayCollectAnim();
    SoundHelper.PlaySound("DiamandCollect");
    Close();
  }

  private void PlayCollectAnim()
  {
    // The clone is parented to the scene object named "Canvas", not to this dialog, so it keeps
    // animating after the dialog closes.
    var animObj = GameObject.Instantiate(panel.transform.Find("DiamondImageAdd").gameObject, GameObject.Find("Canvas").transform);
    animObj.transform.DOScale(Vector3.one * 0.7f, duration * 3);
    // Both tweens run for three times duration. The move targets local position (172, 902) under
    // that canvas, and only its completion credits the bonus.
    animObj.transform.DOLocalMove(new Vector3(172, 902), duration * 3).OnComplete(() => 
      {
        CurrencyController.ChangeBalanceBy(currentParam.DiamondsBonus);

        ReportHelper.BalanceChange("free_hint_ad", currentParam.DiamondsBonus);

        GameObject.Destroy(animObj);
      });
  }

  private void AdjustAddText(int value)
  {
    // For example, a bonus of 30 shows "+30".
    addText.text = "+" + value;
  }
  #endregion
}
