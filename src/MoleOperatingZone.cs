/*
 * Runs one round of the mole tapping game. Initialize hands the serialized moles to the layout and
 * subscribes to item taps, SetData builds a round's answers and announces "gameIsReady", ShowItems
 * and HideItems open and close the tapping window, and the click handler decides the outcome. A
 * round is won by tapping a mole whose answer info is not marked as the answer, and lost by
 * tapping one that is marked. Outcomes go out as "roundWillFinish" and then "roundFinished", each
 * carrying isAnswerMatched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoleOperatingZone : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every zone: it flips to false on the first tap after the process
    /// starts, and that tap is reported to the platform only once.
    /// </summary>
    protected static bool isFirstOperation = true;

    [SerializeField] protected RectTransform itemsContainerTransform;
    [SerializeField] protected RectTransform molesContainerTransform;
    [SerializeField] protected Mole[] moles;
    [SerializeField] protected MoleDisplayLayout displayLayout;
    protected List<Mole> allMoles;

    protected MiscLevelInfo levelInfo;
    /// <summary>
    /// Set by HideItems; it switches the click handler into its late-tap branch, where only a
    /// winning tap counts and no failure animation plays.
    /// </summary>
    protected bool isHiding;
    /// <summary>
    /// The round result sent with both round events; HideItems' delayed steps read it again, so a
    /// winning tap inside their window changes what they do.
    /// </summary>
    protected bool isAnswerMatched;

    public virtual void Initialize ()
    {
        displayLayout.Initialize(moles);
        displayLayout.SetParent(itemsContainerTransform);

        // Deinitialize removes this same instance handler, so the two calls must stay paired.
        Reg.EventDispatcher.AddEventListener<AppEvent<Mole>>("miscItemClicked", OnMoleClicked);
    }

    public virtual void Deinitialize ()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<Mole>>("miscItemClicked", OnMoleClicked);

        if (null != displayLayout)
        {
            displayLayout.Dispose();
            displayLayout = null;
        }

        allMoles = null;
        levelInfo = null;
    }

    public void SetData(MiscLevelInfo levelInfo, bool refresh)
    {
        this.levelInfo = levelInfo;
        // Both flags are reset for each round, so the previous round's result does not carry into
        // this one.
        isHiding = false;
        isAnswerMatched = false;

        // Old items are recycled before the new level is set, then answers are built and laid out,
        // and only then is the mole list fetched, so allMoles matches the finished layout.
        displayLayout.Recycle();
        displayLayout.SetLevelInfo(levelInfo);
        displayLayout.BuildAnswers();
        displayLayout.Layout();
        allMoles = displayLayout.GetMoles();

        // With refresh, "gameIsReady" fires at once; otherwise it waits 0.3 seconds.
        if (refresh)
        {
            OnTweenCompleted();
        }
        else
        {
            Timer.Schedule(0.3F, OnTweenCompleted, this);
        }
    }

    void OnTweenCompleted ()
    {
        Reg.EventDispatcher.DispatchEvent("gameIsReady");
    }

    public void ShowItems ()
    {
        foreach (var mole in allMoles)
        {
            mole.IsInteractable = true;
            mole.PlayAppearAnimation();
        }
    }

    public void pauseItems() {
        foreach (var mole in allMoles) {
            mole.IsInteractable = false;
            mole.PauseAnimation();
        }
    }

    /// <summary>
    /// Only moles still up (appearing or idle) take taps again, so a round already decided stays
    /// decided.
    /// </summary>
    public void resumeItems() {
        foreach (var mole in allMoles) {
            mole.IsInteractable = mole.State == Mole.MoleState.Appear || mole.State == Mole.MoleState.Idle;
            mole.ResumeAnimation();
        }
    }

    public void HideItems ()
    {
        // A decided round skips the whole hiding sequence, so its own 1.5-second "roundFinished"
        // is the only one sent.
        if (!isAnswerMatched)
        {
            isHiding = true;
            for (int i = 0; i < allMoles.Count; i++)
            {
                // The flag is true only for the last mole: with 3 moles, i = 0, 1, 2 pass false,
                // false, true.
                allMoles[i].PerformQuitActionImmediately(i + 1 == allMoles.Count);
            }


            // Taps stay open for 0.2 seconds after hiding starts; if none has won by then, taps
            // close and a lost "roundWillFinish" is sent.
            Timer.Schedule(0.2F, () =>
            {
                if (!isAnswerMatched)
                {
                    allMoles.ForEach(x => x.IsInteractable = false);
                    Reg.EventDispatcher.DispatchEventWith("roundWillFinish", false);
                }
            }, this);

            // Fires at 0.6 seconds whatever happened and sends the flag as it then stands, so a
            // late winning tap still reports a win.
            Timer.Schedule(0.6F, () =>
            {
                NotifyRoundCompleted();
            }, this);
        }
    }

    void OnMoleClicked (AppEvent<Mole> evt)
    {
        if (isFirstOperation) {
            isFirstOperation = false;
            PlatformUtils.ReportFirstOperation();
        }

        // The guide counts as done after the first tap of any kind.
        if (!CPlayerPrefs.GetBool("done_mole_guide", false)) {
            CPlayerPrefs.SetBool("done_mole_guide", true);
        }

        var clickedMole = evt.data;
        // While hiding, a tap on an answer mole does nothing and the round ends lost through
        // HideItems' timers; a tap on any other mole wins, and HideItems' 0.6-second timer sends
        // "roundFinished".
        if (isHiding)
        {
            if (!clickedMole.AnswerInfo.IsAnswer)
            {
                isAnswerMatched = true;
                allMoles.ForEach(x => x.IsInteractable = false);
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", true);
                clickedMole.ShowYesMark(true);
            }
        }
        else
        {
            // Losing tap: the tapped mole plays its failure, the other answer moles leave, and the
            // non-answer moles taunt.
            if (clickedMole.AnswerInfo.IsAnswer)
            {
                isAnswerMatched = false;
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", isAnswerMatched);
                clickedMole.PerformFailedAction();
                allMoles.ForEach(x =>
                {
                    x.IsInteractable = false;

                    if (x.AnswerInfo.IsAnswer)
                    {
                        if (x != clickedMole)
                        {
                            x.PerformQuitAction();
                        }
                    }
                    else
                    {
                        x.PerformTauntAction();
                    }
                });
            }
            else
            {
                isAnswerMatched = true;
                Reg.EventDispatcher.DispatchEventWith("roundWillFinish", isAnswerMatched);
                clickedMole.PerformSuccessAction();
                allMoles.ForEach(x =>
                {
                    x.IsInteractable = false;
                    if (x != clickedMole)
                    {
                        x.PerformQuitAction();
                    }
                });
            }

            // In both cases "roundFinished" follows 1.5 seconds later, leaving time for these
            // animations.
            Timer.Schedule(1.5F, () =>
            {
                NotifyRoundCompleted();
            }, this);
        }
    }

    void NotifyRoundCompleted ()
    {
        Reg.EventDispatcher.DispatchEventWith("roundFinished", isAnswerMatched);
    }

    public void ShowGuide() {
        foreach (var mole in allMoles) {
            // The guide goes on the first non-answer mole in list order, the kind a winning tap
            // needs, and break limits it to one mole.
            if (!mole.AnswerInfo.IsAnswer) {
                mole.ShowGuide();
                break;
            }
        }
    }
}
