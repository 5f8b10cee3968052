/*
 * Runs one round of a word-picking quiz: SetWords puts two randomly chosen right words and two
 * wrong words, in random order, onto the choice buttons, and a button click passes its index to
 * OnChoiceButtonClicked. A correct pick turns the button to the correct sprite and can pop up a
 * matching answer image that grows, settles and fades. The second correct pick reports true
 * through OnUserSelectionFinish, and any wrong pick reports false at once. One DOTween sequence
 * field is shared by all picks, so a new pick kills the previous animation and its image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static FindLevelData;
using UnityEngine;
using UnityEngine.UI;

public class FindModeChoices : MonoBehaviour
{
    public Button[] choiceButtons;
    public Sprite normalSprite;
    public Sprite correctSprite;
    public Sprite wrongSprite;
    public Transform targetImageTransform;
    public Image answerImagePrefab;

    [SerializeField]
    private Sprite[] answerSprites;

    public System.Action<bool> OnUserSelectionFinish;

    private List<FindAnswerImage> answerImages;

    private List<FindModeChoice> choices;
    private Sequence sequence;
    private int rightSelectionCount;

    public void SetWords(string[] rightWords, string[] wrongWords, List<FindAnswerImage> answerImages)
    {
        // With fewer than two words on either side the method returns early, leaving the buttons
        // and choices from the previous round in place.
        if (rightWords.Length < 2 || wrongWords.Length < 2)
        {
            return;
        }
        rightWords.Shuffle();
        wrongWords.Shuffle();
        List<string> randomWords = new List<string>(rightWords.Length + wrongWords.Length);
        randomWords.Add(rightWords[0]);
        randomWords.Add(rightWords[1]);
        randomWords.Add(wrongWords[0]);
        randomWords.Add(wrongWords[1]);
        randomWords.Shuffle();
        this.answerImages = answerImages;
        rightSelectionCount = 0;
        choices = new List<FindModeChoice>(randomWords.Count);
        // Stops at whichever runs out first, so with more than four buttons the extra ones keep
        // their old text and sprite, and with fewer some words go unused.
        for (int i = 0; i < choiceButtons.Length && i < randomWords.Count; i++)
        {
            Button button = choiceButtons[i];
            button.image.sprite = normalSprite;

            Text buttonText = button.transform.Find("Text").GetComponent<Text>();
            buttonText.text = randomWords[i].ToUpper();
            FindModeChoice choice = new FindModeChoice();
            choice.Word = randomWords[i];
            choice.Button = button;
            choice.IsSelected = false;
            // Correctness is checked by membership in the whole right-word array, so a wrong word
            // that also appears among the right words counts as correct.
            choice.IsCorrect = rightWords.Contains(choice.Word);
            choices.Add(choice);
        }
    }

    public void OnChoiceButtonClicked(int order)
    {
        // The order index points into both choices and choiceButtons, so button i must be the one
        // SetWords filled at position i; SetWords has to run first.
        FindModeChoice choice = choices[order];
        // Repeat clicks on a button are ignored, so they cannot raise the correct count twice or
        // be tracked again.
        if (choice.IsSelected)
        {
            return;
        }

        choice.IsSelected = true;
        Button button = choiceButtons[order];
        button.image.sprite = choice.IsCorrect ? correctSprite : wrongSprite;
        if (choice.IsCorrect)
        {
            if (answerImages != null)
            {
                // The answer entry is matched by its name against the original word, not the
                // upper-cased button text.
                FindAnswerImage answerData = answerImages.Find(x => x.name == choice.Word);
                if (answerData != null)
                {
                    Image answerImage = Instantiate<Image>(answerImagePrefab, targetImageTransform);
                    answerImage.sprite = answerSprites.Find(x => x.name == answerData.image);
                    answerImage.SetNativeSize();
                    // Scales design positions by the aspect ratio against a 1080x1920 portrait
                    // layout; a 1080-wide screen gives 1 at 1920 high and 1.25 at 2400 high.
                    float scale = (float) Screen.height * 1080 / ((float) Screen.width * 1920);
                    answerImage.rectTransform.anchoredPosition = new Vector2(answerData.x, answerData.y) * scale;

                    if (sequence != null)
                    {
                        sequence.Kill();
                    }
                    sequence = DOTween.Sequence();
                    // The whole animation lasts 1.3 seconds: it grows to 1.5 in 0.2 s, shrinks
                    // back in 0.3 s, holds for 0.7 s, then fades in 0.1 s.
                    sequence.Append(answerImage.transform.DOScale(1.5f, 0.2f));
                    sequence.Append(answerImage.transform.DOScale(1.0f, 0.3f));
                    sequence.AppendInterval(0.7f);
                    sequence.Append(answerImage.DOFade(0, 0.1f));
                    // The image is destroyed when the sequence is killed, which also happens when
                    // a later correct pick kills it at the top of this block.
                    sequence.OnKill(() =>
                    {
                        Destroy(answerImage.gameObject);
                    });
                    sequence.Play();
                }
            }
            rightSelectionCount++;
            // The check uses ==, so success is reported exactly once, on the second correct pick.
            if (rightSelectionCount == 2)
            {
                SelectionFinished(true);
            }
        }
        else
        {
            SelectionFinished(false);
        }
        UserBehaviorUtil.TrackUserBehavior("cl_find_mode", "choose_word", false);
    }

    /// <summary>
    /// Killing the sequence here also runs its OnKill callback, so an image still on screen is
    /// destroyed together with this component.
    /// </summary>
    void OnDestroy()
    {
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }
    }

    private void SelectionFinished(bool isCorrect)
    {
        if (OnUserSelectionFinish != null)
        {
            OnUserSelectionFinish(isCorrect);
        }
    }
}

public class FindModeChoice
{
    public string Word
    {
        get;
        set;
    }

    public Button Button
    {
        get;
        set;
    }

    public bool IsSelected
    {
        get;
        set;
    }

    public bool IsCorrect
    {
        get;
        set;
    }
}
