/*
 * Carries the source a VIP dialog was opened from.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

class VIPDialogParam : IDialogParam
{
    public string Source { get; protected set; }

    public VIPDialogParam(string source)
    {
        Source = source;
    }
}
