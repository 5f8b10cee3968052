/*
 * Base behaviour for a dialog on a UI canvas. Show and Close are guarded by the isShowing flag, so
 * repeated calls have no effect, while Hide only deactivates the object and keeps it for reuse.
 * Closing destroys the object, fires OnDialogCompleteClosed from DoClose and then OnDialogClosed.
 * OnDestroy clears every callback so nothing holds the dialog after it is gone.
 */
using System;
using UnityEngine;

public class Dialog : MonoBehaviour
{
    public DialogType dialogType;

    public string sortingLayerName = "UI";
    public IDialogParam dialogParam { get; private set; }


    protected float duration = 0.35f;
    protected SpringAction springAction;
    public Action<Dialog> OnDialogOpened;
    public Action<Dialog> OnDialogClosed;
    public Action OnDialogCompleteClosed;

    bool isShowing = false;

    protected virtual void Start()
    {
        // The callback removes itself after the first complete close, so it runs once.
        OnDialogCompleteClosed += OnDialogCompleteClosedCallback;
        // A Canvas is required on the same object; it is bound to the main camera and the
        // configured sorting layer.
        Canvas c = this.GetComponent<Canvas>();
        c.worldCamera = Camera.main;
        c.sortingLayerName = sortingLayerName;
    }

    public void SetDialogParam(IDialogParam param)
    {
        dialogParam = param;
    }

    public void Show()
    {
        if (!isShowing)
        {
            isShowing = true;
            OnShow();
            if (OnDialogOpened != null)
            {
                OnDialogOpened(this);
            }
        }
    }

    protected virtual void OnShow()
    {
        this.SetActive(true);
    }

    public void Hide()
    {
        isShowing = false;
        OnHide();
    }

    protected virtual void OnHide()
    {
        this.SetActive(false);
    }

    public void Close()
    {
        if (!isShowing)
        {
            return;
        }
        isShowing = false;
        // DoClose runs before OnDialogClosed, so complete-close handlers fire first in the base
        // implementation.
        DoClose();
        if (OnDialogClosed != null)
        {
            OnDialogClosed(this);
        }
    }

    protected virtual void DoClose()
    {
        if (this.gameObject != null)
        {
            // Unity defers the destruction to the end of the frame, so the OnDialogCompleteClosed
            // call below still runs on a live object.
            Destroy(this.gameObject);
        }

        if (OnDialogCompleteClosed != null)
        {
            OnDialogCompleteClosed();
        }
    }

    protected virtual void OnDialogCompleteClosedCallback()
    {
        OnDialogCompleteClosed -= OnDialogCompleteClosedCallback;
    }

    protected void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public bool IsShowing()
    {
        return isShowing;
    }

    public virtual bool CanResponseEscape()
    {
        return true;
    }

    protected virtual void OnDestroy()
    {
        OnDialogOpened = null;
        OnDialogClosed = null;
        OnDialogCompleteClosed = null;

        if (null != springAction)
        {
            springAction.OnUpdate = null;
            springAction.OnAtRest = null;
            springAction.OnActivate = null;
            springAction.OnEndStateChange = null;
        }
    }

    /// <summary>
    /// One value per kind of dialog; the dialogType field holds which one this is.
    /// </summary>
    public enum DialogType
    {
        PromptQuit,
        Pause,
        Setting,
        Shop,
        LevelClear,
        ChapterClear,
        ExtraWordBonus,
        NetworkError,
        FreeHintDialog,
        FreeHintCollectDialog,
        RemoveAdDialog,
        DailyClearDialog,
        DailyRewardDialog,
        FeedbackDialog,
        PreferDialog,
        PaymentSuccessDialog,
        LimitedSaleDialog,
        DailyChallengeGuideDialog,
        MysteryGiftDialog,
        ChristmasSaleDialog,
        TimeLimitedRewardDialog,
        SecondChanceDialog,
        WeeklyCardDialog,
        GiftCodeDialog,
        PromptDialog,
        CollectDiamondsDialog,
        LuckySpinDialog,
        SkipLevelDialog,
        JumpLevelAnimDialog,
        WordCollectionDialog,
        AdRewardDialog,
        PromptQuitGame,
        LoginRewardDialog,
        ModeContinueDialog,
        MoreGameModesDialog,
        HomeLoadingDialog,
        SnakeGuideDialog,
        SnakePauseDialog,
        SnakeFinishDialog,
        NotificationGuideDialog,
        DailyDiamondsRewardDialog,
        VIPDialog,
        LoadDataDialog,
        DictionaryDialog,
    }
}
