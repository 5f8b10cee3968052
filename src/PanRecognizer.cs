using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the swipe over the letter wheel from the pointer state each frame. A press on a letter
/// begins an operation, passing over a new letter adds it, going back onto the previous letter
/// removes the last one, and the release ends the operation with the word formed. Letters are hit
/// tested in world space against letterPositions, the slot positions the pan fills in; indexes are
/// slot numbers.
/// </summary>
public class PanRecognizer : MonoBehaviour
{
    public List<Vector3> letterPositions = new List<Vector3>();

    private List<int> currentIndexes = new List<int>();
    private bool isOperating;
    private bool wasPressed;
    private bool isLocked;

    public bool IsShuffling { get; set; }

    /// <summary>
    /// Slots of the current swipe, or of the last one until the next begins; the pan shakes these
    /// boxes when the check fails.
    /// </summary>
    public List<int> CurrentIndexes
    {
        get { return currentIndexes; }
    }

    public void Initialize()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent>("requestCancelOperation", OnRequestCancelOperation);
        Reg.EventDispatcher.AddEventListener<AppEvent>("requestEndOperation", OnRequestEndOperation);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("gameWillFinish", OnGameWillFinish);
        ResetMe();
    }

    public void Deinitialize()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("requestCancelOperation", OnRequestCancelOperation);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("requestEndOperation", OnRequestEndOperation);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("gameWillFinish", OnGameWillFinish);
        CancelOperation();
        isLocked = true;
    }

    /// <summary>
    /// Called for each new board: drops any swipe in progress and unlocks input, which the level's
    /// end and Deinitialize lock. A press still held from before counts only once it is released
    /// and pressed again.
    /// </summary>
    public void ResetMe()
    {
        CancelOperation();
        currentIndexes.Clear();
        isLocked = false;
        wasPressed = Input.GetMouseButton(0);
    }

    void Update()
    {
        bool pressed = Input.GetMouseButton(0);
        bool began = pressed && !wasPressed;
        wasPressed = pressed;

        if (isOperating)
        {
            if (pressed)
                Move(GetPointerPosition());
            else
                EndOperation();
        }
        else if (began && CanBegin())
        {
            Vector3 pos = GetPointerPosition();
            int index = HitTest(pos);
            if (index >= 0)
                BeginOperation(index, pos);
        }
    }

    /// <summary>
    /// No swipe begins during a shuffle, after the level's last word, or while a dialog covers the
    /// board.
    /// </summary>
    private bool CanBegin()
    {
        if (IsShuffling || isLocked || letterPositions == null || letterPositions.Count == 0)
            return false;
        DialogController dialogs = MonoSingleton<DialogController>.Instance;
        return null == dialogs || !dialogs.IsDialogShowing();
    }

    /// <summary>
    /// Screen to world through the main camera; without a camera the screen point is used as is.
    /// </summary>
    private Vector3 GetPointerPosition()
    {
        Vector3 pos = Input.mousePosition;
        Camera cam = Camera.main;
        if (null != cam)
            pos = cam.ScreenToWorldPoint(pos);
        pos.z = 0f;
        return pos;
    }

    /// <summary>
    /// The nearest letter within 0.4 of the closest gap between two letters, so hit areas never
    /// overlap whatever the board's scale; -1 when none.
    /// </summary>
    private int HitTest(Vector3 pos)
    {
        float radius = float.MaxValue;
        for (int i = 0; i < letterPositions.Count; i++)
        {
            for (int j = i + 1; j < letterPositions.Count; j++)
                radius = Mathf.Min(radius, Distance(letterPositions[i], letterPositions[j]) * 0.4f);
        }

        int hit = -1;
        for (int i = 0; i < letterPositions.Count; i++)
        {
            float distance = Distance(letterPositions[i], pos);
            if (distance < radius)
            {
                radius = distance;
                hit = i;
            }
        }
        return hit;
    }

    private static float Distance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(new Vector3(a.x, a.y), new Vector3(b.x, b.y));
    }

    private void BeginOperation(int index, Vector3 pos)
    {
        isOperating = true;
        currentIndexes.Clear();
        if (null != LineDrawer.instance)
            LineDrawer.instance.Begin();
        if (null != WordPreview.instance)
        {
            WordPreview.instance.SetText(null);
            WordPreview.instance.FadeIn();
        }
        // Sent before the first letter, so a running swipe guide hides before the preview shows it.
        Reg.EventDispatcher.DispatchEvent("operationBegan");
        AddLetter(index);
        DrawLine(pos);
    }

    private void Move(Vector3 pos)
    {
        int index = HitTest(pos);
        if (index >= 0)
        {
            int count = currentIndexes.Count;
            if (count > 1 && currentIndexes[count - 2] == index)
            {
                int last = currentIndexes[count - 1];
                currentIndexes.RemoveAt(count - 1);
                Reg.EventDispatcher.DispatchEvent(new AppEvent<int, bool>("changeLetterState", last, false));
                DispatchPreview();
            }
            else if (!currentIndexes.Contains(index))
            {
                AddLetter(index);
            }
        }
        DrawLine(pos);
    }

    private void AddLetter(int index)
    {
        currentIndexes.Add(index);
        Reg.EventDispatcher.DispatchEvent(new AppEvent<int, bool>("changeLetterState", index, true));
        DispatchPreview();
    }

    /// <summary>
    /// The pan turns the slots into letters and hands them to WordPreview, which keeps the word.
    /// </summary>
    private void DispatchPreview()
    {
        Reg.EventDispatcher.DispatchEvent(new AppListEvent<int>("changeWorePreviewIndexes", new List<int>(currentIndexes)));
    }

    /// <summary>
    /// The line runs through the selected letters and ends under the pointer.
    /// </summary>
    private void DrawLine(Vector3 pos)
    {
        if (null == LineDrawer.instance)
            return;
        Vector3[] positions = new Vector3[currentIndexes.Count + 1];
        for (int i = 0; i < currentIndexes.Count; i++)
            positions[i] = letterPositions[currentIndexes[i]];
        positions[currentIndexes.Count] = pos;
        LineDrawer.instance.Draw(positions);
    }

    /// <summary>
    /// "operationEnded" carries the word and its slots; currentIndexes keeps them so a failed check
    /// can still find the selected boxes.
    /// </summary>
    private void EndOperation()
    {
        if (!isOperating)
            return;
        isOperating = false;
        string word = null;
        if (null != WordPreview.instance)
        {
            word = WordPreview.instance.Word;
            WordPreview.instance.FadeOut();
        }
        if (null != LineDrawer.instance)
            LineDrawer.instance.End(Color.white);
        Reg.EventDispatcher.DispatchEvent("clearLetterSelectionState");
        Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int[]>("operationEnded", word, currentIndexes.ToArray()));
    }

    private void CancelOperation()
    {
        if (!isOperating)
            return;
        isOperating = false;
        currentIndexes.Clear();
        if (null != WordPreview.instance)
            WordPreview.instance.FadeOut();
        if (null != LineDrawer.instance)
            LineDrawer.instance.Clear();
        Reg.EventDispatcher.DispatchEvent("clearLetterSelectionState");
        Reg.EventDispatcher.DispatchEvent("operationCanceled");
    }

    private void OnRequestCancelOperation(AppEvent evt)
    {
        CancelOperation();
    }

    private void OnRequestEndOperation(AppEvent evt)
    {
        EndOperation();
    }

    private void OnGameWillFinish(AppEvent<int> evt)
    {
        CancelOperation();
        isLocked = true;
    }
}
