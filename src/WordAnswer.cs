/*
 * Ties one answer's word info to the letter cells that display it. It saves and restores each
 * cell's progress as a '#'-joined string and handles full reveal, hints and the hidden-character
 * reveal. IsShown is computed live from the cells, while isAllShown records that a reveal was
 * already handled, so CheckAllShown plays the completion animation only once.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;

public class WordAnswer
{
    public List<ILetterCell> letterCells;
    public AnswerInfo answerInfo;

    protected bool isAllShown;

    public WordAnswer()
    {
    }

    public int NumLetters
    {
        get
        {
            return answerInfo.NumLetters;
        }
    }

    public bool IsShown
    {
        get
        {
            return letterCells == null ? false : letterCells.TrueForAll(x => x.IsShown);
        }
    }

    public virtual bool IsHard()
    {
        return false;
    }

    public virtual void SetData(AnswerInfo info, List<ILetterCell> cells)
    {
        this.answerInfo = info;
        this.letterCells = cells;
        isAllShown = letterCells.TrueForAll(x => x.IsShown);
    }

    /// <summary>
    /// Cells are joined with '#', so three cells give "a#b#c". The count comes from
    /// answerInfo.NumLetters rather than from the cell list.
    /// </summary>
    public virtual string GetProgress()
    {
        var builder = new StringBuilder();
        int count = NumLetters;
        for (int i = 0; i < count; i++)
        {
            builder.Append(letterCells[i].GetProgress());
            if (i + 1 != count)
            {
                builder.Append("#");
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// If the number of pieces differs from the number of cells, the string is ignored entirely and
    /// nothing changes.
    /// </summary>
    public virtual void SetProgress(string value)
    {
        var strings = value.Split('#');
        if (strings.Length == letterCells.Count)
        {
            int count = NumLetters;
            ILetterCell cell = null;
            ShowType showType;
            for (int i = 0; i < count; i++)
            {
                cell = letterCells[i];
                cell.TrySetProgress(strings[i], out showType);
            }
            isAllShown = letterCells.TrueForAll(x => x.IsShown);
        }
    }

    public virtual void ShowNow()
    {
        isAllShown = true;
        foreach (var cell in letterCells)
        {
            cell.Show();
        }
    }

    /// <summary>
    /// Every cell is marked immediately, while the animations are staggered over about 0.5 s. With
    /// 5 cells they are 0.1 s apart. Each lambda captures its own cell because the variable is
    /// declared inside the loop.
    /// </summary>
    public virtual void ShowAnswer()
    {
        isAllShown = true;
        var tweener = DOTween.Sequence();
        float interval = 0.5f / letterCells.Count;
        for (int i = 0; i < letterCells.Count; i++)
        {
            var cell = letterCells[i];
            cell.SetShowAnswer();
            tweener.AppendCallback(() =>
            {
                cell.Animate();
            });
            tweener.AppendInterval(interval);
        }
    }

    /// <summary>
    /// Only cells whose word letter equals the first character of hiddenChar and that are still
    /// Hidden get a hint.
    /// </summary>
    public virtual void ShowHidden(string hiddenChar)
    {
        for (int i = 0; i < this.answerInfo.word.Length; i++)
        {
            if (!string.IsNullOrEmpty(hiddenChar))
            {
                if (hiddenChar[0].Equals(this.answerInfo.word[i]))
                {
                    var cell = this.letterCells[i];
                    if (cell.GetShowType() == ShowType.Hidden)
                    {
                        cell.ShowHint();
                    }
                }
            }
        }
    }

    //spec: assume unkown char have not yet guessed right
    public virtual void ShowHint()
    {
        // A cell is hintable if it is not shown or is still Hidden. With two or more, the first
        // non-hidden cell is preferred and the first hintable cell is the fallback. With one or
        // none, the answer counts as fully shown. With exactly one, every cell animates and only
        // the last hintable cell gets true.
        List<ILetterCell> hintableLetterCells = this.letterCells.FindAll(x =>x.IsShown == false || x.GetShowType() == ShowType.Hidden);
        if (hintableLetterCells.Count >= 2)
        {
            //priortize a non hidden thing .. 
            bool found = false;
            foreach (var cell in hintableLetterCells)
            {
                if (cell.GetShowType() != ShowType.Hidden)
                {
                    cell.ShowHint();
                    found = true;
                    break;
                }
            }

            if(!found) { 
                hintableLetterCells[0].ShowHint();
            }
        }
        else
        {
            isAllShown = true;
            if (hintableLetterCells.Count >= 1)
            {
                foreach (ILetterCell cell in this.letterCells)
                {
                    cell.ShowHintAnimate(cell == hintableLetterCells[0]);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only on the first call after every cell becomes shown, when it also plays
    /// ShowAnswer.
    /// </summary>
    public bool CheckAllShown()
    {
        if (IsShown && !isAllShown)
        {
            ShowAnswer();
            return true;
        }
        return false;
    }

    public bool CheckHasHiddenChar()
    {
        if (this.letterCells != null && this.letterCells.Count > 0)
        {
            foreach (var item in this.letterCells)
            {
                if (item.GetShowType() == ShowType.Hidden)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
