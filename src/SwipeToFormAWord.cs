/*
 * Tutorial guide that demonstrates swiping a word. A hand traces a path through the word's letter
 * boxes while a line is drawn and a preview shows the letters reached. Each pass runs start delay
 * (0.15 s), per-frame tracing in Update, then end delay (0.1 s) and a reset. After two passes it
 * calls Done; before that it restarts after 0.1 s. Delays go through ScheduleAfter, which holds
 * only one pending action, so KillScheduledTask cancels the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwipeToFormAWordContext : GuideContext
{
    public string word;
    /// <summary>
    /// Maps a word to the LetterBox objects the path passes through, in order.
    /// </summary>
    public Func<string, List<LetterBox>> GetLetterBoxesWithWord;
}

public class SwipeToFormAWord : Guide
{
    public UnityEngine.UI.Image hand;

    private Vector3 targetPosition;

    private bool isShowing;
    private const int maxCount = 2;

    private List<LetterBox> letterBoxes;
    private string currentWord;
    private PathCalculator path;
    private float moveTime;
    private int playCount;

    private bool isScheduleKilled;
    private Action scheduledTask;

    protected override void OnShow(GuideContext ctx)
    {
        var c = ctx as SwipeToFormAWordContext;
        // Showing the word already being demonstrated does nothing. OnHide clears currentWord, so
        // the same word can show again later.
        if (AnswerInfo.Equals(c.word,currentWord))
        {
            return;
        }
        KillScheduledTask();
        currentWord = c.word;
        letterBoxes = c.GetLetterBoxesWithWord(currentWord);
        var positions = letterBoxes.ConvertAll(x => x.transform.position);
        path = new PathCalculator(6.0f, positions.ToArray());
        moveTime = 0.0f;
        playCount = 0;
        // The lookup must return at least one box, because the hand starts at the first one.
        targetPosition = positions[0];
        ShowStartTween();
    }

    protected override void OnHide()
    {
        KillScheduledTask();
        isShowing = false;
        currentWord = null;
        LineDrawer.instance.Clear();
    }

    void Update()
    {
        if (!isShowing)
        {
            return;
        }
        // When the path finishes, the pass count rises and Update stops tracing until the next
        // start completes.
        if (path.isFinished(moveTime))
        {
            moveTime = 0.0f;
            playCount++;
            ShowEndTween();
            return;
        }
        moveTime += Time.deltaTime;
        DrawPath();
    }

    void ShowStartTween()
    {
        isShowing = false;
        LineDrawer.instance.Begin();
        hand.transform.position = targetPosition;
        hand.gameObject.SetActive(false);
        ScheduleAfter(0.15f, OnStartTweenComplete);
    }

    void OnStartTweenComplete()
    {
        KillScheduledTask();
        isShowing = true;
        WordPreview.instance.SetText(null);
        WordPreview.instance.FadeIn();
        hand.gameObject.SetActive(true);
        // The preview starts with the first letter before any movement.
        DrawPathCallback(0);
    }

    void ShowEndTween()
    {
        isShowing = false;
        ScheduleAfter(0.1f, OnEndTweenComplete);
    }

    void OnEndTweenComplete()
    {
        KillScheduledTask();
        LineDrawer.instance.Clear();
        WordPreview.instance.FadeOut();
        hand.gameObject.SetActive(false);
        // maxCount is 2, so the demonstration plays twice.
        if(playCount >= maxCount)
        {
            Done();
            return;
        }
        ScheduleAfter(0.1f, RestartTween);
    }

    void RestartTween()
    {
        KillScheduledTask();
        ShowStartTween();
    }

    void DrawPath()
    {
        // Points up to moveTime are smoothed at 8 and drawn, and the hand follows the last
        // smoothed point.
        var points = path.CalculatePath(moveTime, DrawPathCallback);
        var smoothPoints = PathGenerator.GetSmoothPoints(points.ToArray(), 8);
        LineDrawer.instance.Draw(smoothPoints.ToArray());
        hand.transform.position = smoothPoints[smoothPoints.Count - 1];
    }

    void DrawPathCallback(int index)
    {
        // Shows the first index+1 letters. With "CAT" and index 1, the preview shows "CA".
        WordPreview.instance.SetLetters(currentWord.Substring(0, index + 1), null, false);
    }

    void ScheduleAfter(float delay, Action action)
    {
        isScheduleKilled = false;
        scheduledTask = action;
        // The callback checks the kill flag and reads scheduledTask when it fires, so a killed or
        // replaced task does not run.
        Timer.Schedule(delay, () =>
        {
            if (isScheduleKilled)
            {
                return;
            }
            if(scheduledTask != null)
            {
                scheduledTask();
            }
        }, this);
    }

    void KillScheduledTask()
    {
        isScheduleKilled = true;
        scheduledTask = null;
    }
}
