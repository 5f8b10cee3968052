/*
 * Acts as a timed step before the login reward dialog. On show it reads HomeLoadingDialogParam,
 * waits delayTime seconds in a coroutine, then replaces itself with that dialog, passing on
 * normalDiamond and from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections;

public class HomeLoadingDialogParam : IDialogParam
{
    public int normalDiamond;
    public float delayTime;
    public string from;
}

public class HomeLoadingDialog : Dialog
{
    public GameObject mainPanel;
    public CanvasGroup canvasGroup;
    private bool shownWatchADLoading;

    private HomeLoadingDialogParam currentParam;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }
        
    protected override void OnShow()
    {
        base.OnShow();
        currentParam = this.dialogParam as HomeLoadingDialogParam;
        StartCoroutine(DelayToInvoke());
    }

    private IEnumerator DelayToInvoke()
    {
        // WaitForSeconds uses scaled time, so a delayTime of 1.5 waits 1.5 game seconds, and a
        // zero time scale stalls it.
        yield return new WaitForSeconds(currentParam.delayTime);
        LoginRewardDialogParam param = new LoginRewardDialogParam()
        {
            normalDiamond = currentParam.normalDiamond,
            from = currentParam.from
        };
        DialogController.Instance.ShowDialog(DialogType.LoginRewardDialog, DialogShow.REPLACE_CURRENT, param);
    }

    private void OnTweenCallback(Spring spring)
    {
        float current_value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(current_value, current_value, 1);
    }
}
