/*
 * Renders one cell of a scrolled word-collection grid. SetElementData receives each cell's data
 * and index: it hides a cell that has no data and a negative index, and shows a numbered
 * placeholder through Reset for a cell with no data or a Locked word. Any other word is shown on a
 * sprite chosen by its state. A click on a cell holding a word looks up its definition and opens
 * the dictionary dialog over the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class WordCollectionItem : ScrollGridViewElement<WordDataFormat.WordItem>
{
    [SerializeField] private Image bgImage;
    [SerializeField] private Text wordText;
    /// <summary>
    /// Index 1 serves Unskilled words, 2 the placeholder from Reset and 0 every other state, so the
    /// array needs at least three sprites.
    /// </summary>
    [SerializeField] private Sprite[] sprites;

    /// <summary>
    /// Kept because Reset reads it to number the placeholder.
    /// </summary>
    private int index;
    public override void SetElementData(IScrollGridViewElementData value, int index)
    {
        base.SetElementData(value, index);
        this.index = index;
        if (elementData == null)
        {
            if (index < 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                Reset();
            }
        }
        else
        {
            gameObject.SetActive(true);
            switch (elementData.state)
            {
                case WordStat.Locked:         
                    Reset();
                    break;
                case WordStat.Unskilled:
                    bgImage.sprite = sprites[1];
                    wordText.color = new Color(1, 1, 1);
                    break;
                default:
                    bgImage.sprite = sprites[0];
                    wordText.color = new Color(1, 1, 1);
                    break;
            }
            // This runs for every state except Locked, which keeps the number Reset wrote.
            if (elementData.state != WordStat.Locked)
            {
                wordText.text = elementData.word;
            }
        }
    }


    public void OnItemClick() {
        if (elementData != null && !string.IsNullOrEmpty(elementData.word))
        {
            WordDefinition definition = MonoSingleton<DictionaryManager>.Instance.GetWordDefinition(elementData.word);
            // A word with no definition does nothing on click.
            if (definition != null)
            {
                List<WordDefinition> phraseDefinitions = new List<WordDefinition>
                {
                    definition
                };
                MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DictionaryDialog, DialogShow.OVER_CURRRENT, new DictionaryDialogParam(phraseDefinitions));
                FirebaseAnalyticsUtil.recordUserBehavior("Collection_word");
            }
        }
    }

    private void Reset()
    {
        bgImage.sprite = sprites[2];
        // Shows the one-based position, so index 4 displays "5".
        wordText.text = string.Format("{0}", index + 1);
        wordText.color = new Color(155 / 255.0f, 101 / 255.0f, 38 / 255.0f);
    }
}
