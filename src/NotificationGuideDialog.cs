/*
 * Offers a one-time diamond reward for enabling notifications. Claiming adds 200 diamonds and
 * closes this dialog. It then shows a CollectDiamondsDialog over the current one and requests
 * notification permission from the platform.
 */
using DG.Tweening;
using static Reg;
using UnityEngine;

[RequireComponent(typeof(SpringAction))]
public class NotificationGuideDialog : Dialog
{
    public GameObject mainPanel;
    public CanvasGroup canvasGroup;
    
    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }
    
    protected override void OnShow()
    {        
        base.OnShow();

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        // The fade tween started above runs from this alpha toward 1.
        canvasGroup.alpha = 0;

        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1f);
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }
    
    public void OnCloseClicked()
    {
        Close();
    }

    public void OnClaimClicked()
    {
        //add diamond
        int addDiamondNum = 200;
        CurrencyController.ChangeBalanceBy(addDiamondNum);
        Close();
        
        // The dialog is given the balance before the grant, the amount and an animation count of
        // min(5, amount / 10). With 200 diamonds that count is min(5, 20) = 5.
        var p = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - addDiamondNum, addDiamondNum, Mathf.Min(5, addDiamondNum / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog,DialogShow.OVER_CURRRENT,p);
        
        PlatformUtils.RequestNotification();
        // 领完钻石，发起通知请求 
    }
  
}
