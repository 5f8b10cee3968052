/*
 * Holds a finished round's score, time, word count, best score and record flag, plus the try-mode
 * outcome and a callback, as a dialog parameter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TimeLimitedRewardDialogParam : IDialogParam
{
    public string from;
    public int score;
    public double time;
    public int wordNum;
    public int bestScore;
    public bool isNewRecord;
    public Action callback;
    public bool isTryMode;
    public bool isTrySuccess;
}
