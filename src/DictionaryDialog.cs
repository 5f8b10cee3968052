/*
 * Pages through word definitions one at a time, with previous and next buttons that wrap around
 * and progress dots marking the position. On show, the main panel springs from 0.8 to 1.0 scale
 * and the first word is displayed. With a single word, navigation and dots are hidden and the
 * definition area grows by 160 units. Content height is set after a short timer, so it uses the
 * text sizes after layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Carries the list of words to show; the list must hold at least one entry, since OnShow displays
/// index 0 at once.
/// </summary>
public class DictionaryDialogParam:DialogBaseParam
{
    public DictionaryDialogParam(List<WordDefinition> words):base(null)
    {
        Words = words;
    }

    public List<WordDefinition> Words { get; private set; }
}

[RequireComponent(typeof(SpringAction))]
public class DictionaryDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public GameObject mainPanel;
    public RectTransform contentTransform;
    public Text titleText;
    public Text wordText;
    public Text definitionText;
    public ProgressDotGroup progressGroup;
    public GameObject prevButton;
    public GameObject nextButton;
    public RectTransform definitionTransform;

    DictionaryDialogParam dialogContext;
    /// <summary>
    /// Current position in the word list, reset to 0 on every show.
    /// </summary>
    int index = 0;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        dialogContext = dialogParam as DictionaryDialogParam;
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1.0f);
        index = 0;
        if (dialogContext.Words.Count == 1)
        {
            prevButton.SetActive(false);
            nextButton.SetActive(false);
            progressGroup.gameObject.SetActive(false);
            definitionTransform.sizeDelta += new Vector2(0, 160);
        }
        // The dots get their count even when hidden, but AdjustWordUI only moves them while they
        // are visible.
        progressGroup.InitDotCount(dialogContext.Words.Count);
        AdjustWordUI(index);
    }

    void AdjustWordUI(int index)
    {
        WordDefinition word = dialogContext.Words[index];
        titleText.text = word.Word;
        wordText.text = word.Word;
        definitionText.text = word.Definition;
        // Height is word plus definition plus 30, so text sizes of 60 and 200 give 290.
        Timer.Schedule(0.1f, () =>
        {
            contentTransform.sizeDelta = new Vector2
            (
                contentTransform.sizeDelta.x,
                wordText.rectTransform.sizeDelta.y + definitionText.rectTransform.sizeDelta.y + 30
            );
        }, this);
        if (progressGroup.gameObject.activeSelf)
        {
            progressGroup.SetIndex(index);
        }
    }

    void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }

    public void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
        FirebaseAnalyticsUtil.recordUserBehavior("Play_dictionary_close");
    }

    /// <summary>
    /// Wraps from the first word to the last: with three words, index 0 becomes 2.
    /// </summary>
    public void OnPrevButtonClick()
    {
        SoundHelper.Button();
        if (dialogContext.Words.Count <= 0)
        {
            return;
        }
        index--;
        if (index < 0)
        {
            index = dialogContext.Words.Count - 1;
        }
        AdjustWordUI(index);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_dictionary_left");
    }

    /// <summary>
    /// Wraps from the last word back to index 0.
    /// </summary>
    public void OnNextButtonClick()
    {
        SoundHelper.Button();
        if (dialogContext.Words.Count <= 0)
        {
            return;
        }
        index++;
        if (index > dialogContext.Words.Count - 1)
        {
            index = 0;
        }
        AdjustWordUI(index);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_dictionary_right");
    }
}
