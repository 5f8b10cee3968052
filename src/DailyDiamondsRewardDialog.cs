/*
 * Shows a daily diamond bonus of currentParam.Diamonds and grants it whether the player taps
 * Collect or Close. Either path closes this dialog and then opens CollectDiamondsDialog over the
 * current one to animate the gain.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyDiamondsRewardDialog : Dialog
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Text tipText;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text bonusText;

    [SerializeField]
    private Sprite[] iconSprites = null;

    /// <summary>
    /// Set on the first OnShow so the param read and fade-in happen once; Cleanup only resets it.
    /// </summary>
    private bool isInited;
    private DailyDiamondsRewardDialogParam currentParam;

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (!isInited)
        {
            isInited = true;
            SoundHelper.Open();
            currentParam = dialogParam as DailyDiamondsRewardDialogParam;
            bonusText.text = "+" + currentParam.Diamonds;

            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
        }
    }

    public void OnCollectClicked()
    {
        SoundHelper.Button();
        Close();
        OnCollectDiamonds();
    }

    private void OnCollectDiamonds()
    {
        int originalDiamond = currentParam.Diamonds;
        CurrencyController.ChangeBalanceBy(currentParam.Diamonds, false);
        // The starting balance is the new balance minus the reward, and the fly count is a tenth
        // of the reward capped at 5. A reward of 30 on a balance of 100 gives (100, 30, 3); a
        // reward under 10 gives a count of 0, which the param raises to 1.
        CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - originalDiamond, originalDiamond, Mathf.Min(5, originalDiamond / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
    }
    public void OnCloseClicked()
    {
        SoundHelper.Close();
        Close();
        //get daily diamonds
        OnCollectDiamonds();
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
}

public class DailyDiamondsRewardDialogParam : IDialogParam
{
    public DailyDiamondsRewardDialogParam(int diamonds)
    {
        Diamonds = diamonds;
    }
    public int Diamonds { get; private set; }
}
