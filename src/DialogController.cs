/*
 * Opens dialogs by instantiating a registered prefab for each type, keeps them on a stack, and
 * tracks the top one as current. ShowDialog applies a DialogShow option against the current
 * dialog. Each newly shown dialog has its opened and closed events hooked, so when the current one
 * closes, OnOneDialogClosed pops it. It then reshows the next non-null dialog below with
 * SHOW_PREVIOUS, or dispatches "dialogsCleared" when none is left. Escape handling and the
 * login-reward show option are chosen by switches over the current dialog's type.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogController : MonoSingleton<DialogController>
{
    public Dialog current;
    Stack<Dialog> dialogs = new Stack<Dialog>();

    public void ShowDialog(Dialog.DialogType type, DialogShow option = DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, IDialogParam dialogParam = null)
    {
        Dialog dialog = GetDialog(type);
        // Nothing happens when the type has no registered prefab.
        if (null != dialog)
        {
            ShowDialog(dialog, option, dialogParam);
        }
    }

    void ShowDialog(Dialog dialog, DialogShow option, IDialogParam dialogParam)
    {
        Dialog need2Hide = null;

        if (null != current)
        {
            // DONT_SHOW_IF_OTHERS_SHOWING destroys the new instance. REPLACE_CURRENT pops the
            // current dialog now and closes it later. STACK hides it but leaves it on the stack.
            // OVER_CURRRENT leaves it showing. With no current dialog, every option shows the new
            // one.
            switch (option)
            {
                case DialogShow.DONT_SHOW_IF_OTHERS_SHOWING:
                    GameObject.Destroy(dialog.gameObject);
                    return;
                case DialogShow.REPLACE_CURRENT:
                    need2Hide = current;
                    dialogs.Pop();
                    break;
                case DialogShow.STACK:
                    current.Hide();
                    break;
                case DialogShow.OVER_CURRRENT:
                    break;
                default:
                    break;
            }
        }
        

        current = dialog;

        // Only dialogs shown anew get close handling and a stack entry; SHOW_PREVIOUS comes through
        // here too for an uncovered dialog, which still has both.
        if (option != DialogShow.SHOW_PREVIOUS)
        {
            dialog.OnDialogOpened += OnOneDialogOpened;
            dialog.OnDialogClosed += OnOneDialogClosed;

            dialogs.Push(dialog);

            Reg.EventDispatcher.DispatchEventWith<Dialog.DialogType>("dialogOpened", dialog.dialogType);
        }

        if (null != need2Hide)
        {
            // Close runs after current has moved to the new dialog, so the close handler sees a
            // non-current dialog and does not pop the stack a second time.
            need2Hide.Close();//replace need close
            need2Hide = null;
        }

        // A dialog reshown with SHOW_PREVIOUS gets back its own stored dialogParam.
        current.SetDialogParam(dialogParam);
        current.Show();
    }

    public Dialog GetDialog(Dialog.DialogType type)
    {
        Dialog dialog = null;
        if (DialogRegistry.Instance.TryGetDialog(type, out dialog))
        {
            if (dialog != null)
            {
                // Each call returns a new instance, tagged with the requested type.
                var _dialog = GameObject.Instantiate<Dialog>(dialog);
                _dialog.dialogType = type;
                return _dialog;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when the current type handles escape. Setting closes only if
    /// CanResponseEscape() allows it. Three types receive "OnEscapeButtonClick" through SendMessage
    /// instead of Close. Any other type, or no dialog, returns false and leaves the dialog open.
    /// </summary>
    public bool TryCloseCurrentDialog()
    {
        bool ret = false;
        if (null != current)
        {
            switch (current.dialogType)
            {
                case Dialog.DialogType.Setting:
                    if (current.CanResponseEscape())
                    {
                        current.Close();
                        ret = true;
                    }
                    break;
                case Dialog.DialogType.NetworkError:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.RemoveAdDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.Pause:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.Shop:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.PromptQuit:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.PromptQuitGame:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.ExtraWordBonus:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.FreeHintDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.FeedbackDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.PreferDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.FreeHintCollectDialog:
                    current.SendMessage("OnEscapeButtonClick");
                    ret = true;
                    break;
                case Dialog.DialogType.DailyRewardDialog:
                    current.SendMessage("OnEscapeButtonClick");
                    ret = true;
                    break;
                case Dialog.DialogType.WordCollectionDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.ModeContinueDialog:
                    current.SendMessage("OnEscapeButtonClick");
                    ret = true;
                    break;
                case Dialog.DialogType.MoreGameModesDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.DailyDiamondsRewardDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.VIPDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.LoadDataDialog:
                    current.Close();
                    ret = true;
                    break;
                case Dialog.DialogType.DictionaryDialog:
                    current.Close();
                    ret = true;
                    break;
            }
        }
        return ret;
    }

    public void CloseCurrentDialog()
    {
        if (null != current)
        {
            current.Close();
        }
    }

    public void CloseDialog(Dialog.DialogType type)
    {
        if (null == current)
        {
            return;
        }
        // Only the dialog on top is closed; a matching dialog lower in the stack is left alone.
        if (current.dialogType == type)
        {
            current.Close();
        }
    }

    public bool IsDialogShowing()
    {
        return null != current;
    }

    public bool IsDialogShowing(Dialog.DialogType type)
    {
        if (null == current)
        {
            return false;
        }
        return current.dialogType == type;
    }

    public Dialog GetCurrentDialog()
    {
        return current;
    }

    void OnOneDialogOpened(Dialog dialog)
    {
        Reg.EventDispatcher.DispatchEventWith<Dialog.DialogType>("dialogOpened", dialog.dialogType);
    }

    void OnOneDialogClosed(Dialog dialog)
    {
        // Only the current dialog's close pops the stack. Closing any other dialog just dispatches
        // "dialogCleared" and leaves its stack entry in place.
        if (current == dialog)
        {
            current = null;
            dialogs.Pop();

            Dialog toShow = null;

            while (dialogs.Count > 0)
            {
                toShow = dialogs.Peek();
                // Destroyed Unity objects compare equal to null, so entries for destroyed dialogs
                // are discarded while searching down the stack.
                if (null != toShow)
                {
                    break;
                }
                else
                {
                    dialogs.Pop();
                }
            }

            if (null != toShow)
            {
                // The uncovered dialog is still on the stack with its handlers attached, so
                // SHOW_PREVIOUS skips both the push and the new subscriptions.
                ShowDialog(toShow, DialogShow.SHOW_PREVIOUS, toShow.dialogParam);
            }
            else
            {
                Reg.EventDispatcher.DispatchEventWith<Dialog.DialogType>("dialogsCleared", dialog.dialogType);
            }
        }
        Reg.EventDispatcher.DispatchEventWith<Dialog.DialogType>("dialogCleared", dialog.dialogType);
    }

    public DialogShow getLoginRewardShowType()
    {
        // When one of the listed types is on top, the login reward is not shown over it. Any other
        // type, or no dialog at all, gives REPLACE_CURRENT.
        DialogShow ret = DialogShow.REPLACE_CURRENT;
        if (null != current)
        {
            switch (current.dialogType)
            {
                case Dialog.DialogType.Shop:
                case Dialog.DialogType.LevelClear:
                case Dialog.DialogType.ChapterClear:
                case Dialog.DialogType.FreeHintDialog:
                case Dialog.DialogType.FreeHintCollectDialog:
                case Dialog.DialogType.RemoveAdDialog:
                case Dialog.DialogType.DailyClearDialog:
                case Dialog.DialogType.DailyRewardDialog:
                case Dialog.DialogType.FeedbackDialog:
                case Dialog.DialogType.PaymentSuccessDialog:
                case Dialog.DialogType.LimitedSaleDialog:
                case Dialog.DialogType.DailyChallengeGuideDialog:
                case Dialog.DialogType.MysteryGiftDialog:
                case Dialog.DialogType.ChristmasSaleDialog:
                case Dialog.DialogType.TimeLimitedRewardDialog:
                case Dialog.DialogType.SecondChanceDialog:
                case Dialog.DialogType.WeeklyCardDialog:
                case Dialog.DialogType.CollectDiamondsDialog:
                case Dialog.DialogType.LuckySpinDialog:
                case Dialog.DialogType.SkipLevelDialog:
                case Dialog.DialogType.JumpLevelAnimDialog:
                case Dialog.DialogType.AdRewardDialog:
                case Dialog.DialogType.LoginRewardDialog:
                case Dialog.DialogType.ModeContinueDialog:
                case Dialog.DialogType.HomeLoadingDialog:
                case Dialog.DialogType.SnakeGuideDialog:
                case Dialog.DialogType.DailyDiamondsRewardDialog:
                    ret = DialogShow.DONT_SHOW_IF_OTHERS_SHOWING;
                    break;
                default:
                    ret = DialogShow.REPLACE_CURRENT;
                    break;
            }
        }
        return ret;
    }
}
