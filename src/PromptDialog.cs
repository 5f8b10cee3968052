/*
 * Shows a single message passed as a PromptDialogParam, with the fade-in and spring pop used by
 * the other dialogs. The close button plays the close sound and closes the dialog.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

internal class PromptDialogParam : IDialogParam
{
    public PromptDialogParam(string message)
    {
        Message = message;
    }
    
    public string Message { get; private set; }
}

[RequireComponent(typeof(SpringAction))]
public class PromptDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public GameObject mainPanel;

    public Text messageText;
    
    private PromptDialogParam currentParam;
    
    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();

        SoundHelper.Open();

        // dialogParam must be a PromptDialogParam; otherwise the cast yields null and reading
        // Message throws.
        currentParam = dialogParam as PromptDialogParam;
        messageText.text = currentParam.Message;
        
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        //scale bounce
        springAction.OnUpdate = OnTweenCallback;
        // Each spring value from 0.8 to 1 becomes mainPanel's x and y scale.
        springAction.SetCurrentAndEndValue(0.8f, 1f);
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }

    public void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
    }
}
