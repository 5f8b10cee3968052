/*
 * Celebrates a cleared daily challenge. OnShow hides the continue button and disables the tap
 * button once per initialisation. The public OnShowCompleted then enables tapping, grows the
 * continue button in and starts the particle systems. Continuing closes the dialog and dispatches
 * "clearDialogClosed".
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyClearDialog : Dialog
{

    [SerializeField]
    private Button tapButton;

    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private ParticleSystem systemYellow;

    [SerializeField]
    private ParticleSystem systemPurple;

    [SerializeField]
    private ParticleSystem systemGreen;

    [SerializeField]
    private ParticleSystem systemDiamond;

    private Sequence tweener = null;
    /// <summary>
    /// True from the first OnShow until Cleanup, so setup and teardown each run once per cycle.
    /// </summary>
    private bool isInited;

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    /// <summary>
    /// Teardown runs only after OnShow has initialised the dialog. It clears the particles, kills
    /// the tween and removes the runtime-added listeners from both buttons.
    /// </summary>
    private void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            KillTween();
            
            continueButton.onClick.RemoveAllListeners();
            tapButton.onClick.RemoveAllListeners();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if(!isInited)
        {
            isInited = true;
            continueButton.gameObject.SetActive(false);
            tapButton.interactable = false;
            FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_continue_show");
        }
    }

    public void OnShowCompleted()
    {
        tapButton.interactable = true;
        // Vector3.forward is (0,0,1), so the button starts with zero width and height and grows to
        // full size over 0.3 seconds.
        continueButton.transform.localScale = Vector3.forward;
        continueButton.gameObject.SetActive(true);
        tweener = DOTween.Sequence();
        tweener.Append(continueButton.transform.DOScale(Vector3.one, 0.3f));
        ShowParticles();
    }

    private void ShowParticles()
    {
        // Each particle system is optional; a null reference is skipped.
        if (null != systemPurple)
        {
            systemPurple.Play();
        }
        if (null != systemGreen)
        {
            systemGreen.Play();
        }
        if (null != systemYellow)
        {
            systemYellow.Play();
        }
        if (null != systemDiamond)
        {
            systemDiamond.Play();
        }
    }

    private void KillTween()
    {
        if (null != systemPurple)
        {
            systemPurple.Clear();
        }
        if (null != systemGreen)
        {
            systemGreen.Clear();
        }
        if (null != systemYellow)
        {
            systemYellow.Clear();
        }
        if (null != systemDiamond)
        {
            systemDiamond.Clear();
        }
        tweener.Kill();
        tweener = null;
    }

    public void OnContinueClick()
    {
        Close();
        // The event is sent after Close, so listeners react while the dialog is closing.
        Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
        FirebaseAnalyticsUtil.recordUserBehavior("Daily_challenge_continue");
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
}
