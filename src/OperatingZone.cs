/*
 * Lays out a level's letters as boxes on a circle around centerPoint and animates them with
 * DOTween as they enter, shuffle, shake on a wrong answer and explode at level end. The `indexes`
 * list maps each circle slot to a letter index. Subclasses load and save it, so the order persists
 * across sessions. Initialize must run before SetInfo, because it creates the lists, subscribes to
 * dispatcher events and initializes the recognizer, and Deinitialize undoes this. A single
 * `tweener` field holds the running sequence, and most animations stop it before starting a new
 * one.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class OperatingZone<T> : MonoBehaviour where T : AnswerInfo
{
    /// <summary>
    /// Parent of every box. Its world origin is the point that boxes fly out from and collapse back
    /// to.
    /// </summary>
    public RectTransform centerPoint;
    public List<LetterBox> letterBoxes;
    /// <summary>
    /// Slot positions on the circle relative to centerPoint. letterPositions holds the same slots
    /// in world space and is handed to the recognizer.
    /// </summary>
    public List<Vector3> letterAnchoredPositions;
    public List<Vector3> letterPositions;
    public List<int> indexes;
    public PanRecognizer recognizer;

    protected LevelInfo<T> levelInfo;
    protected int numLetters;

    /// <summary>
    /// 中心点
    /// </summary>
    private Vector3 originPosition;
    protected bool isRefreshed;

    private Sequence tweener;
    private bool isHideChar;
    private float Radius = 270f;
    protected LetterEffectType letterEffectType = LetterEffectType.None;


    /// <summary>
    /// The flag lives on the recognizer. Reads return false and writes are dropped when there is no
    /// recognizer.
    /// </summary>
    public bool IsShuffling
    {
        get
        {
            return null != recognizer ? recognizer.IsShuffling : false;
        }
        private set
        {
            if (null != recognizer)
            {
                recognizer.IsShuffling = value;
            }
        }
    }

    #region Persist
    protected abstract List<int> GetPanWordIndexes();
    protected abstract void SavePanWordIndexes();
    #endregion

    #region MonoBehaviour
    protected virtual void Awake()
    {
        if (null == recognizer)
        {
            recognizer = GetComponent<PanRecognizer>();
        }
    }
    #endregion

    #region Public
    public virtual void Initialize()
    {
        letterBoxes = new List<LetterBox>();
        letterPositions = new List<Vector3>();
        letterAnchoredPositions = new List<Vector3>();
        indexes = new List<int>();

        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("gameWillFinish", OnGameWillFinish);
        Reg.EventDispatcher.AddEventListener<AppListEvent<int>>("changeWorePreviewIndexes", OnWordPreviewIndexesChange);
        Reg.EventDispatcher.AddEventListener<AppEvent<int, bool>>("changeLetterState", OnLetterStateChanged);
        Reg.EventDispatcher.AddEventListener<AppEvent>("clearLetterSelectionState", ClearLettersSelection);
        Reg.EventDispatcher.AddEventListener<AppEvent>("requestShuffle", OnRequestShuffle);
        Reg.EventDispatcher.AddEventListener<AppEvent<string, int[]>>("checkAnswerFailed", OnCheckAnswerFailed);
        Reg.EventDispatcher.AddEventListener<AppEvent<bool>>("showHiddenChar", OnShowHiddenChar);

        recognizer.Initialize();
    }

    public virtual void Deinitialize()
    {
        KillTween();

        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("gameWillFinish", OnGameWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppListEvent<int>>("changeWorePreviewIndexes", OnWordPreviewIndexesChange);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int, bool>>("changeLetterState", OnLetterStateChanged);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("clearLetterSelectionState", ClearLettersSelection);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("requestShuffle", OnRequestShuffle);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string, int[]>>("checkAnswerFailed", OnCheckAnswerFailed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<bool>>("showHiddenChar", OnShowHiddenChar);

        recognizer.Deinitialize();
    }

    /// <summary>
    /// The centre is captured before UpdateLetters, because both slot layout and ShowBoxes start
    /// boxes from originPosition.
    /// </summary>
    public void SetInfo(LevelInfo<T> info, bool isRefreshed = false)
    {
        this.levelInfo = info;
        this.isRefreshed = isRefreshed;
        this.originPosition = this.centerPoint.TransformPoint(Vector3.zero);

        UpdateLetters(false);
        OnSetup();
    }

    protected virtual void OnSetup()
    {
    }

    /// <summary>
    /// A saved slot order is reused only when its count equals the level's letter count. Otherwise,
    /// or when ignorePanIndexes is true, a new shuffled permutation of 0..n-1 is made and saved.
    /// Boxes are rebuilt only when the letter count differs from the previous level, and otherwise
    /// they are relabelled in place.
    /// </summary>
    protected virtual void UpdateLetters(bool ignorePanIndexes)
    {
        KillTween();
        IsShuffling = false;


        // numLetters starts at 0, so the first call always takes the rebuild branch.
        int prevNumLetters = numLetters;
        numLetters = levelInfo.NumLetters;

        if (indexes != null) indexes.Clear();
        if (ignorePanIndexes) indexes = null;
        else indexes = GetPanWordIndexes();

        if (indexes == null || indexes.Count != numLetters)
        {
            indexes = Enumerable.Range(0, numLetters).ToList();
            indexes.Shuffle();

            SavePanWordIndexes();
        }

        letterPositions.Clear();
        isHideChar = levelInfo.isHideChar;


        if (prevNumLetters != numLetters)
        {
            letterBoxes.ForEach(x =>
            {
                x.Recycle();
                MonoUtil.instance.boxPooler.Put(x);
            });

            letterBoxes.Clear();
            letterAnchoredPositions.Clear();

            // Slots start at the top and go counter-clockwise. For example, with 4 letters the
            // step is 90 degrees, giving (0,270), (-270,0), (0,-270) and (270,0).
            float deltaRadian = 360f / numLetters * Mathf.Deg2Rad;
            float radian = 0.5f * Mathf.PI;
            for (int i = 0; i < numLetters; i++)
            {
                var pos = Radius * new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
                letterAnchoredPositions.Add(pos);
                radian += deltaRadian;
            }

            for (int i = 0; i < numLetters; i++)
            {
                // Slot i shows letter indexes[i], and letterBoxes[i] is the box in slot i.
                var index = indexes[i];
                var box = MonoUtil.instance.boxPooler.Get();
                box.SetIndex(index);
                box.SetLetter(levelInfo.letters[index].ToString(), letterEffectType, levelInfo.unkownChar, isHideChar);
                box.myRectTransform.localScale = Vector3.one;
                box.myRectTransform.SetParent(centerPoint, false);
                box.myRectTransform.anchoredPosition = letterAnchoredPositions[i];
                letterPositions.Add(box.transform.position);
                letterBoxes.Add(box);
            }
        }
        else
        {
            // 不用重新construct
            for (int i = 0; i < numLetters; i++)
            {
                var index = indexes[i];
                var box = letterBoxes[i];
                box.SetIndex(index);
                box.SetLetter(levelInfo.letters[index].ToString(), letterEffectType, levelInfo.unkownChar, isHideChar);
                box.myRectTransform.localScale = Vector3.one;
                box.myRectTransform.anchoredPosition = letterAnchoredPositions[i];
                letterPositions.Add(box.transform.position);
            }
        }
        //新拖动面板
        recognizer.ResetMe();
        recognizer.letterPositions = letterPositions;
        ShowBoxes();
    }

    /// <summary>
    /// Every box jumps to the centre, then after 0.15 s all boxes move together to their slots over
    /// 0.2 s. Only the first is appended and the rest are joined.
    /// </summary>
    private void ShowBoxes()
    {
        tweener = DOTween.Sequence();
        tweener.AppendInterval(0.15f);
        for (int i = 0; i < numLetters; i++)
        {
            var box = letterBoxes[i];
            box.myRectTransform.position = originPosition;
            if (i == 0)
                tweener.Append(box.transform.DOMove(letterPositions[i], 0.2f));
            else
                tweener.Join(box.transform.DOMove(letterPositions[i], 0.2f));
        }
        tweener.OnComplete(onTweenCompleted);
    }
     
    /// <summary>
    /// Letter effects are applied only after the boxes land, and "gameIsReady" signals that input
    /// can start.
    /// </summary>
    private void onTweenCompleted()
    {
        tweener.Kill(false);
        tweener = null;
        ChangeLetterEffect(letterEffectType);
        Reg.EventDispatcher.DispatchEvent("gameIsReady");
    }

    protected void ChangeLetterEffect(LetterEffectType effectType)
    {
        letterEffectType = effectType;

        for (int i = 0; i < numLetters; i++)
        {
            letterBoxes[i].ShowEffect(letterEffectType);
        }
    }

    protected virtual void OnGameWillFinish(AppEvent<int> evt)
    {
        KillTween();
        HideBoxes();
        SoundHelper.PlaySoundEffect("Clear");
    }

    /// <summary>
    /// After 0.5 s, box i shrinks to zero width and height starting i*0.12 s later, then explodes.
    /// With 5 letters the last starts 0.48 s into the joined group. "gameDisFinish" fires 0.5 s
    /// after all of them finish.
    /// </summary>
    private void HideBoxes()
    {
        tweener = DOTween.Sequence();
        tweener.AppendInterval(0.5f);
        for (int i = 0; i < numLetters; i++)
        {
            LetterBox box = letterBoxes[i];
            Sequence subTweener = DOTween.Sequence();
            subTweener.Append(box.myRectTransform.DOScale(Vector3.forward, 0.15f).SetDelay(i * 0.12f));
            subTweener.AppendCallback(box.Explode);
            if (i == 0)
                tweener.Append(subTweener);
            else
                tweener.Join(subTweener);
        }
        tweener.AppendInterval(0.5f);
        tweener.OnComplete(() =>
        {
            Reg.EventDispatcher.DispatchEvent("gameDisFinish");
        });
    }

    /// <summary>
    /// Keeps reshuffling until the order differs from the previous one, then saves it.
    /// </summary>
    private void GetShuffleWord()
    {
        List<int> _indexes = new List<int>();
        _indexes.AddRange(indexes);

        do
        {
            indexes.Shuffle();
        }
        while (_indexes.SequenceEqual(indexes));

        SavePanWordIndexes();
    }

    private void OnRequestShuffle(AppEvent evt)
    {
        OnShuffleClicked();
    }

    /// <summary>
    /// Re-entry is blocked while a shuffle is running. The analytics tag is "daily_puzzle" only
    /// when this component is a DailyChallengePan.
    /// </summary>
    public void OnShuffleClicked()
    {
        if (IsShuffling)
            return;

        SoundHelper.PlaySound("Shuffle");
        OnEnterShuffle();
        Shuffle();

        UserBehaviorUtil.TrackUserBehavior(this as Activities.DailyChallenge.DailyChallengePan ? "daily_puzzle" : "game", "shuffle", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_shuffle");
    }

    /// <summary>
    /// This runs only for levels that hide a character and have a non-empty unknown character.
    /// Clearing isHideChar makes later SetLetter calls and the word preview show the real letter.
    /// </summary>
    private void OnShowHiddenChar(AppEvent<bool> evt)
    {
        bool needsShowHintTip = evt.data;
        if (levelInfo.isHideChar && !string.IsNullOrEmpty(levelInfo.unkownChar))
        {
            isHideChar = false;
            foreach (var box in letterBoxes)
            {
                if (box.alphabet.isHidden)
                {
                    box.ExplodeShowHiddenChar(needsShowHintTip);
                }
            }
        }
    }

    protected virtual void OnEnterShuffle()
    {
    }

    protected virtual void OnExitShuffle()
    {
        Reg.EventDispatcher.DispatchEvent("moveCompleted");
    }

    /// <summary>
    /// Each box slides along the arc to the next slot while spinning two full turns, then moves to
    /// the centre with a small random tilt. On completion, OnBoxesCollapsed picks the new order and
    /// fans the boxes back out. The click event is reported only when an active level id exists.
    /// </summary>
    private void Shuffle()
    {
        IsShuffling = true;
        tweener = DOTween.Sequence();
        for (int i = 0; i < numLetters; i++)
        {
            var index = indexes[i];
            var box = letterBoxes[index];
            Sequence subTweener = DOTween.Sequence();

            subTweener.Append(DoAnchoredPath(box.myRectTransform, letterAnchoredPositions[index], letterAnchoredPositions[(index + 1) % numLetters], 0.2f));
            subTweener.Join(box.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, 2 * 360), 0.2f, RotateMode.LocalAxisAdd));
            subTweener.Append(box.transform.DOMove(originPosition, 0.2f));
            subTweener.Join(box.myRectTransform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(-5f, 5f)), 0.2f));

            tweener.Join(subTweener);
        }

        tweener.OnComplete(OnBoxesCollapsed);

        string levelId = SceneHelper.GetCurrentActiveLevelId();
        if (string.IsNullOrEmpty(levelId))
        {
            return;
        }
        PlatformUtils.ReportEvent("shuffle_button", "click", levelId);
    }

    /// <summary>
    /// Tweens a 0-to-1 value and uses Slerp between the two slot vectors. Both have radius 270, so
    /// the box follows the circle rather than cutting across it.
    /// </summary>
    private Tweener DoAnchoredPath(RectTransform rectTrans, Vector2 start, Vector2 target, float duration)
    {
        float lerp = 0;
        var tweener = DOTween.To(() => lerp,
                x =>
                {
                    lerp = x;
                    rectTrans.anchoredPosition = Vector3.Slerp(start, target, lerp);
                },
                1, duration);
        return tweener;
    }

    /// <summary>
    /// Boxes stay in their slot order in letterBoxes, and only their labels change to match the new
    /// indexes before they move back to their slots.
    /// </summary>
    private void OnBoxesCollapsed()
    {
        GetShuffleWord();
        tweener = DOTween.Sequence();
        for (int i = 0; i < numLetters; i++)
        {
            var index = indexes[i];
            var box = letterBoxes[i];

            box.SetIndex(index);
            box.SetLetter(levelInfo.letters[index].ToString(), letterEffectType, levelInfo.unkownChar, isHideChar);

            tweener.Join(box.transform.DOMove(letterPositions[i], 0.2f));
        }

        tweener.OnComplete(OnBoxesExpanded);
    }

    /// <summary>
    /// The flag is cleared before OnExitShuffle dispatches "moveCompleted".
    /// </summary>
    private void OnBoxesExpanded()
    {
        IsShuffling = false;
        OnExitShuffle();
    }

    protected void OnWordPreviewIndexesChange(AppListEvent<int> evt)
    {
        string word = GetSubLettersWithIndexes(evt.data);
        // The preview hides the character only while the level hides one and it has not been
        // revealed yet.
        WordPreview.instance.SetLetters(word, levelInfo.unkownChar, levelInfo.isHideChar && isHideChar);
    }

    protected void OnLetterStateChanged(AppEvent<int, bool> evt)
    {
        int index = evt.first;
        bool inWord = evt.second;

        // Selected boxes grow to 1.1 and others return to 1. Indexes beyond the box count are
        // ignored.
        if (index < letterBoxes.Count)
        {
            letterBoxes[index].transform.DOScale(inWord ? 1.1f : 1f, 0.1f);
        }
    }

    protected void ClearLettersSelection(AppEvent evt)
    {
        foreach (var lb in letterBoxes)
        {
            lb.transform.DOScale(1f, 0.1f);
        }
    }

    /// <summary>
    /// Each selected box's background shakes by ±5 on x around 0 in four 0.09 s steps (0.36 s in
    /// total) while it wobbles through 10, -2, 6 and 0 degrees. All boxes run together.
    /// </summary>
    protected virtual void OnCheckAnswerFailed(AppEvent<string, int[]> evt)
    {
        List<LetterBox> selectedBoxes = GetSelectedLetterBoxes();
        tweener = DOTween.Sequence();
        for (int i = 0; i < selectedBoxes.Count; i++)
        {
            RectTransform rectT = selectedBoxes[i].bgImage.rectTransform;

            // posing item
            Sequence subTween = DOTween.Sequence();
            Vector2 curAnchoredPosition = new Vector2(0, -74);
            subTween.Append(rectT.DOAnchorPosX(curAnchoredPosition.x - 5, 0.09f));
            subTween.Append(rectT.DOAnchorPosX(curAnchoredPosition.x, 0.09f));
            subTween.Append(rectT.DOAnchorPosX(curAnchoredPosition.x + 5, 0.09f));
            subTween.Append(rectT.DOAnchorPosX(curAnchoredPosition.x, 0.09f));
            if (i == 0)
                tweener.Append(subTween);
            else
                tweener.Join(subTween);

            // rotate item
            Sequence subTween2 = DOTween.Sequence();
            subTween2.Append(rectT.DOLocalRotate(new Vector3(0, 0, 10), 0.09f));
            subTween2.Append(rectT.DOLocalRotate(new Vector3(0, 0, -2), 0.09f));
            subTween2.Append(rectT.DOLocalRotate(new Vector3(0, 0, 6), 0.09f));
            subTween2.Append(rectT.DOLocalRotate(new Vector3(0, 0, 0), 0.09f));
            tweener.Join(subTween2);
        }
    }


    /// <summary>
    /// Entries in value are slot numbers, and out-of-range ones are skipped. For example, with
    /// letters "CAT", indexes [2,0,1] and value [1,2], the result is letters[0] plus letters[1],
    /// which is "CA".
    /// </summary>
    public string GetSubLettersWithIndexes(List<int> value)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < value.Count; i++)
        {
            if (value[i] < indexes.Count)
            {
                var lettersIndex = this.indexes[value[i]];
                if (this.levelInfo != null && this.levelInfo.letters != null && lettersIndex < this.levelInfo.letters.Length)
                {
                    builder.Append(this.levelInfo.letters[lettersIndex]);
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// For each character, the first box with a matching letter that has not been claimed yet is
    /// picked, so "EE" takes two different E boxes. Characters with no free match are skipped. Find
    /// is used only for its side effects.
    /// </summary>
    public List<LetterBox> GetLetterBoxesWithWord(string word)
    {
        List<LetterBox> boxes = new List<LetterBox>();
        List<LetterBox> temp = new List<LetterBox>();

        foreach (char c in word)
        {
            string letter = c.ToString();
            letterBoxes.Find(x =>
            {
                if (AnswerInfo.Equals(letter, x.Letter) && !temp.Exists(y => y == x))
                {
                    boxes.Add(x);
                    temp.Add(x);
                    return true;
                }
                return false;
            });
        }
        return boxes;
    }

    /// <summary>
    /// The recognizer's current indexes are slot positions, used directly into letterBoxes.
    /// </summary>
    public List<LetterBox> GetSelectedLetterBoxes()
    {
        var list = new List<LetterBox>();
        foreach (int index in this.recognizer.CurrentIndexes)
        {
            list.Add(this.letterBoxes[index]);
        }
        return list;
    }

    /// <summary>
    /// Kill(false) stops the sequence without running its completion callback.
    /// </summary>
    private void KillTween()
    {
        if (tweener != null)
        {
            tweener.Kill(false);
            tweener = null;
        }
    }

    #endregion
}
