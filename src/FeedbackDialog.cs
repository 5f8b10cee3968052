/*
 * Collects a suggested word and an optional player name, and sends them as feedback for the
 * current level. The name is remembered in CPlayerPrefs and prefilled on the next show. Feedback
 * goes out only when the word is non-empty and a level id is known, but the dialog always closes
 * and thanks the player.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpringAction))]
public class FeedbackDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public GameObject mainPanel;
    public InputField wordInputField;
    public InputField nameInputField;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        string playerName = CPlayerPrefs.GetString("feedback_input_name");
        if (!string.IsNullOrEmpty(playerName))
        {
            nameInputField.text = playerName;
        }

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1.0f);
    }

    void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }

    public void OnSubmitClicked()
    {
        SoundHelper.Button();

        string word = wordInputField.text;
        string playerName = nameInputField.text;

        if (IsInValid(playerName))
        {
            playerName = string.Empty;
        }

        // Always saved, so submitting an empty name clears the remembered one.
        CPlayerPrefs.SetString("feedback_input_name", playerName);
        CPlayerPrefs.Save();

        if (!IsInValid(word))
        {
            string currentLevelId = SceneHelper.GetCurrentActiveLevelId();
            // Without an active level id nothing is sent, yet the thank-you tip still appears.
            if (!string.IsNullOrEmpty(currentLevelId))
            {
                FeedbackUtils.Feedback(currentLevelId, playerName, word);
            }
        }
        Close();
        TipController.instance.ShowTip("Thank you for your feedback!");
    }

    bool IsInValid(string text)
    {
        return string.IsNullOrEmpty(text);
    }

    public void OnCloseClicked()
    {
        SoundHelper.Close();
        Close();
    }
}
