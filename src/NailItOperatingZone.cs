/*
 * Runs one round of the nail game. Initialize wires the layout and subscribes to nail taps and to
 * nails finishing their hammer animation; SetData resets the round and the hammer, then announces
 * "gameIsReady" at once or after 0.3 seconds. ShowItems opens the nails to taps, and a tap on a
 * nail whose answer is marked wins while the click handler ends the round as lost otherwise.
 * Either way all nails close and "roundWillFinish", then "roundFinished", go out with the success
 * flag; HideItems ends a round nobody won.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class NailItOperatingZone : MonoBehaviour
{
    /// <summary>
    /// Shared across instances, so the first-tap report is sent once per process.
    /// </summary>
    protected static bool isFirstOperation = true;

    public RectTransform myTransform;
    [SerializeField] protected RectTransform itemsContainerTransform;
    [SerializeField] protected Nail[] nails;
    [SerializeField] protected NailItDisplayLayout displayLayout;

    [SerializeField] protected Image hammerImage;
    [SerializeField] protected Image guideHammerImage;
    public Animator hammerGuideAnim;
    /// <summary>
    /// The hammer's resting anchored position, restored by SetData and by OnNailDisappear after
    /// each hit.
    /// </summary>
    protected Vector2 hammerTargetAnchoredPosition = new Vector2(1200, 450);
    /// <summary>
    /// Holds only the hammer's return move; the hit animations themselves belong to each Nail.
    /// </summary>
    protected Sequence hammerTweener;

    protected List<Nail> allNails;

    protected MiscLevelInfo levelInfo;
    protected bool isHiding;
    /// <summary>
    /// Wrong taps so far this round; SetData sets it back to zero.
    /// </summary>
    protected int tryCount;
    protected bool success;

    public virtual void Initialize()
    {
        displayLayout.Initialize(nails);
        displayLayout.SetParent(itemsContainerTransform);

        Reg.EventDispatcher.AddEventListener<AppEvent<Nail>>("miscItemClicked", OnNailClicked);
        Reg.EventDispatcher.AddEventListener<AppEvent>("miscItemDisappear", OnNailDisappear);
    }

    public virtual void Deinitialize()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Nail>>("miscItemClicked", OnNailClicked);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("miscItemDisappear", OnNailDisappear);

        if (null != displayLayout)
        {
            displayLayout.Dispose();
            displayLayout = null;
        }

        StopHammerAnim();

        allNails = null;
        levelInfo = null;
    }

    public void SetData(MiscLevelInfo levelInfo, bool refresh)
    {
        this.levelInfo = levelInfo;
        isHiding = false;
        tryCount = 0;
        success = false;
        // The hammer is put back at rest and shown, because HideHammer may have hidden it in the
        // last round.
        hammerImage.rectTransform.anchoredPosition = hammerTargetAnchoredPosition;
        hammerImage.gameObject.SetActive(true);

        displayLayout.Recycle();
        displayLayout.SetLevelInfo(levelInfo);
        displayLayout.BuildAnswers();
        displayLayout.Layout();
        allNails = displayLayout.GetNails();

        if (refresh)
        {
            OnTweenCompleted();
        }
        else
        {
            Timer.Schedule(0.3F, OnTweenCompleted, this);
        }
    }

    void OnTweenCompleted()
    {
        Reg.EventDispatcher.DispatchEvent("gameIsReady");
    }

    public void ShowItems()
    {
        allNails.ForEach(x => x.IsInteractable = true);
        StartHammerAnim();
    }

    public void HideItems()
    {
        if (!success)
        {
            isHiding = true;
            // Taps stay open for 0.35 seconds; both round events then carry success as it stands
            // at 0.35 and 0.5 seconds, so a correct late tap is reported as a win.
            Timer.Schedule(0.35F, () =>
            {
                allNails.ForEach(x => x.IsInteractable = false);
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", success);
            }, this);

            Timer.Schedule(0.5F, () =>
            {
                NotifyRoundCompleted();
            }, this);
        }
    }

    public void HideHammer()
    {
        // Completing the tween first jumps the hammer to its rest position before it is hidden.
        StopHammerAnim(true);
        hammerImage.gameObject.SetActive(false);
    }

    void OnNailClicked(AppEvent<Nail> evt)
    {
        if (isFirstOperation) {
            isFirstOperation = false;
            PlatformUtils.ReportFirstOperation();
        }

        // The first tap of any kind completes the guide and hides the guide hammer; BuildAnswers
        // reads the same key.
        if (!CPlayerPrefs.GetBool("done_nail_guide", false)) {
            guideHammerImage.gameObject.SetActive(false);
            CPlayerPrefs.SetBool("done_nail_guide", true);
        }

        var nail = evt.data;
        if (isHiding)
        {
            if (nail.AnswerInfo.IsAnswer)
            {
                success = true;
                nail.ShowYesMark(true);
                allNails.ForEach(x => x.IsInteractable = false);
            }
        }
        else
        {
            if (nail.AnswerInfo.IsAnswer)
            {
                success = true;
                allNails.ForEach(x => x.IsInteractable = false);
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", success);

                // Stops any pending hammer return so it does not compete with the hit animation
                // that takes over the hammer.
                StopHammerAnim();
                nail.PerformSuccessAction(hammerImage);

                // One second leaves time for the nail's hit animation and the hammer's return
                // before the round is reported.
                Timer.Schedule(1F, () =>
                {
                    NotifyRoundCompleted();
                }, this);
            }
            else
            {
                tryCount++;
                success = false;
                // failed
                if (tryCount >= 1)
                {
                    // end round here
                    allNails.ForEach(x => x.IsInteractable = false);
                    Reg.EventDispatcher.DispatchEventWith("roundWillFinish", success);

                    StopHammerAnim();
                    nail.PerformFailedAction(hammerImage);

                    Timer.Schedule(1F, () =>
                    {
                        NotifyRoundCompleted();
                    }, this);
                }
                else
                {
                    nail.IsInteractable = false;
                    StopHammerAnim();
                    nail.PerformFailedAction(hammerImage);
                }
            }
        }
    }

    void NotifyRoundCompleted()
    {
        Reg.EventDispatcher.DispatchEventWith("roundFinished", success);
    }

    /// <summary>
    /// Runs when a nail's hit animation finishes and moves the hammer back to rest in 0.05 seconds;
    /// the tween is kept so StopHammerAnim can cut it short.
    /// </summary>
    void OnNailDisappear(AppEvent evt)
    {
        hammerTweener = DOTween.Sequence();
        hammerTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerTargetAnchoredPosition, 0.05F));
        hammerTweener.OnComplete(() => StartHammerAnim());
    }

    /// <summary>
    /// With complete false the tween stops where it is; with true it jumps to its end first.
    /// </summary>
    void StopHammerAnim(bool complete = false)
    {
        if (null != hammerTweener)
        {
            hammerTweener.Kill(complete);
            hammerTweener = null;
        }
    }

    void StartHammerAnim()
    {
    }

    public void ShowGuide() {
        guideHammerImage.gameObject.SetActive(true);
        hammerGuideAnim.gameObject.SetActive(true);
        hammerGuideAnim.SetTrigger("Playing");
    }
}
