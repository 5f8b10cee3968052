/*
 * Lets the player type a gift code and submit it through GameMaster, then waits for the
 * "giftCodeCompleted" event subscribed in Awake. Submitting disables the button. The button is
 * enabled again when the request cannot be sent or the response is not Ok, and an Ok response
 * closes the dialog. Cleanup removes the subscription once, whichever of DoClose or OnDestroy runs
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class GiftCodeDialog : Dialog
{
    public CanvasGroup canvasGroup;

    public GameObject mainPanel;
    public Button submitButton;
    public InputField codeInputField;

    string requestCode;
    bool isCleaned;
    bool isOpened;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();

        Reg.EventDispatcher.AddEventListener<AppEvent<GiftCodeResponse>>("giftCodeCompleted", OnGiftCodeCompleted);
    }

    protected override void OnDestroy()
    {
        Cleanup();

        base.OnDestroy();
    }

    void Cleanup() 
    {
        // isCleaned stops the unsubscribe from running a second time when DoClose is later
        // followed by OnDestroy.
        if (isCleaned) 
        {
            return;
        }

        isCleaned = true;

        Reg.EventDispatcher.RemoveEventListener<AppEvent<GiftCodeResponse>>("giftCodeCompleted", OnGiftCodeCompleted);
    }

    /// <summary>
    /// Any status other than Ok unlocks the submit button so the player can retry; requestCode
    /// is cleared in every case.
    /// </summary>
    void OnGiftCodeCompleted(AppEvent<GiftCodeResponse> evt) 
    {
        var response = evt.data;
        var status = response.status;
        switch (status) 
        {
            case GiftCodeResponse.Status.Ok:
                {
                    // The success report needs requestCode, so it runs before the field is cleared
                    // below.
                    PlatformUtils.ReportEvent("gift_code", "success_callback", requestCode);
                    Close();
                }
                break;
            default:
                submitButton.interactable = true;
                break;
        }
        requestCode = null;
    }

    protected override void OnShow()
    {
        base.OnShow();

        SoundHelper.Open();
        // isOpened lives on the instance, so "show_panel" is reported once per dialog object even
        // if it is shown again.
        if (!isOpened) 
        {
            isOpened = true;
            PlatformUtils.ReportEvent ("gift_code", "show_panel", string.Empty);
        }
        var placeholderText = codeInputField.placeholder.GetComponent <Text>();
        if (null != placeholderText) 
        {
            placeholderText.text = "Tap to enter gift code...";
        }

        canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1);
    }

    private void OnTweenCallback(Spring spring)
    {
      float current_value = spring.GetCurrentValue();
      mainPanel.transform.localScale = new Vector3(current_value, current_value, 1);
    }

    public void OnSubmitClicked() 
    {
        SoundHelper.Button();
        // Trimming first turns whitespace-only input into an empty string, so it fails the check
        // below.
        string code = codeInputField.text.Trim();

        if (IsInValid(code)) 
        {
            PromptDialogParam dialogParam = new PromptDialogParam("Please enter correct gift code.");
            DialogController.Instance.ShowDialog(DialogType.PromptDialog, DialogShow.OVER_CURRRENT, dialogParam);
            return;
        }

        // Disabling the button before the request stops repeat submits while one is pending.
        submitButton.interactable = false;

        if (!GameMaster.Instance.TryVerifyGiftCode(code)) 
        {
            submitButton.interactable = true;
            DialogController.Instance.ShowDialog(DialogType.NetworkError, DialogShow.OVER_CURRRENT, null);
            return;
        }

        // The code is stored only after the request was sent, so the success report in
        // OnGiftCodeCompleted can name it.
        requestCode = code;
    }

    // 检验输入的码是否合法
    bool IsInValid(string value) 
    {
        // Only null or empty counts as invalid; there is no format or length check.
        return string.IsNullOrEmpty(value);
    }

    public void OnCloseClicked()
    {
        SoundHelper.Close();
        Close();
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
}
