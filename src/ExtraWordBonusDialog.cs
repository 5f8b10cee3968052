/*
 * Shows progress toward the extra-word bonus and lists the current level's found extra words. Once
 * the unreceived count reaches the threshold, the button reads "Collect". Collecting asks
 * LevelController to consume threshold words, and only on success dispatches addExtraWordBonus
 * with the bonus amount and the bonus transform. isInited guards setup, and Cleanup, run on close
 * or destroy, clears the collect button's code-added listeners.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpringAction))]
public class ExtraWordBonusDialog : Dialog
{
    public ExtraWordBonus bonus;
    public Text countLabel;
    public Slider progressSlider;
    public Button collectButton;
    public Text collectButtonLabel;
    public Sprite[] collectButtonBgs;
    public ExtraWordItem extraWordItemPrefab;

    public CanvasGroup canvasGroup;
    public GameObject mainPanel;
    public RectTransform extraWordsContainerRectTransform;

    /// <summary>
    /// Cached by UpdateView so that OnCollectClicked acts on the figures the player saw.
    /// </summary>
    bool collectable;
    int threshold;
    int bonusCount;
    bool isInited = false;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    void Cleanup()
    {
        if (isInited)
        {
            isInited = false;
            // Clears only listeners added from code; persistent ones set in the Inspector stay.
            collectButton.onClick.RemoveAllListeners();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (!isInited)
        {
            isInited = true;
            SoundHelper.Open();
            PlatformUtils.ReportEvent("extra_panel", "open");
            UpdateView();
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1.0f, duration);
            springAction.OnUpdate = OnTweenCallback;
            springAction.SetCurrentAndEndValue(0.8f, 1.0f);
        }
    }

    void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }

    void UpdateView()
    {
        int count = MonoSingleton<LevelController>.Instance.GetAllUnreceivedExtraWordsCount();
        bonus.gameObject.SetActive(true);
        threshold = MonoSingleton<LevelController>.Instance.GetExtraWordThresHold();
        bonusCount = MonoSingleton<LevelController>.Instance.GetExtraWordBonus();
        bonus.SetCount(bonusCount);
        // Collectable once count reaches the threshold. With a threshold of 10, a count of 7 fills
        // the slider to 0.7, while 12 shows a full slider and the label "12/10".
        collectable = count >= threshold;
        if (collectable)
        {
            progressSlider.value = 1;
            countLabel.text = string.Format("{0}/{1}", count, threshold);
        }
        else
        {
            progressSlider.value = (float)count / (float)threshold;
            countLabel.text = string.Format("{0}/{1}", count, threshold);
        }
        collectButtonLabel.text = collectable ? "Collect" : "Close";

        // Unparents, without destroying, the items from an earlier view before the new list is
        // built.
        extraWordsContainerRectTransform.DetachChildren();

        List<string> words = MonoSingleton<LevelController>.Instance.GetCurrentLevelUnleashedExtraWords();
        if (words != null)
        {
            foreach (string word in words)
            {
                ExtraWordItem wordItem = Instantiate<ExtraWordItem>(extraWordItemPrefab);
                wordItem.SetData(word);
                // Passing false keeps the item's local layout values instead of preserving its
                // world position.
                wordItem.transform.SetParent(extraWordsContainerRectTransform, false);
            }
        }
    }

    public void OnCollectClicked()
    {
        if (collectable)
        {
            // Hides the bonus and dispatches the event only when the words were actually received;
            // a failure is reported as "error".
            if (MonoSingleton<LevelController>.Instance.ReceiveExtraWords(threshold))
            {
                bonus.gameObject.SetActive(false);
                SoundHelper.PlaySound("DiamandCollect");
                PlatformUtils.ReportEvent("extra_panel", "collect");
                ReportHelper.ExtraWordsCollect("ok");

                Reg.EventDispatcher.DispatchEvent(new AppEvent<int, RectTransform>(
                    "addExtraWordBonus",
                    bonusCount,
                    bonus.myTransform));
            }
            else
            {
                ReportHelper.ExtraWordsCollect("error");
            }
        }
        else
        {
            SoundHelper.Close();
            PlatformUtils.ReportEvent("extra_panel", "close");
            ReportHelper.ExtraWordsCollect("no");
        }
        // Closes after every outcome, including a failed collect.
        Close();
    }

    public void OnCloseClicked()
    {
        SoundHelper.Close();
        PlatformUtils.ReportEvent("extra_panel", "close");
        ReportHelper.ExtraWordsCollect("no");
        Close();
    }

	protected override void DoClose()
	{
        Cleanup();
		base.DoClose();
	}
}
