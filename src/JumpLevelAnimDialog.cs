/*
 * Plays a level-skip animation. The param carries the start and end level ordinals and an optional
 * callback. On first show, a DOTween sequence moves the marker through every child MapNode
 * position, lights the nodes in turn, swaps and pops the head sprite, waits, then closes and
 * invokes the callback. isInited stops the sequence being rebuilt until Cleanup resets it.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JumpLevelAnimDialogParam : IDialogParam
{
    public int FromLevelOrdinal { get; private set; }
    public int ToLevelOrdinal { get; private set; }
    public Action Callback;

    public JumpLevelAnimDialogParam(int fromLevelOrdinal, int toLevelOrdinal, Action callback)
    {
        FromLevelOrdinal = fromLevelOrdinal;
        ToLevelOrdinal = toLevelOrdinal;
        Callback = callback;
    }
}

public class JumpLevelAnimDialog : Dialog 
{
    public JumpLevelAnim jumpLevelAnim;
    public Text startLevelText;
    public Text endLevelText;

    public Image princeHead;

    public Sprite[] headSprites;

    bool isInited;
    JumpLevelAnimDialogParam currentParam;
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
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (!isInited) 
        {
            isInited = true;

            currentParam = dialogParam as JumpLevelAnimDialogParam;
            startLevelText.text = currentParam.FromLevelOrdinal.ToString();
            endLevelText.text = currentParam.ToLevelOrdinal.ToString();
            // headSprites needs at least two entries: index 0 during the run and index 1 at the
            // end.
            princeHead.sprite = headSprites[0];

            var nodes = this.GetComponentsInChildren<MapNode>();
            List<MapNode> nodeList = new List<MapNode>(nodes);
            var sequence = DOTween.Sequence();
           
            // The path visits node positions in GetComponentsInChildren order, moving linearly
            // over 2 seconds.
            sequence.Append(jumpLevelAnim.transform.DOLocalPath(nodeList.ConvertAll(x => x.gameObject.transform.localPosition).ToArray(), 2, PathType.Linear, PathMode.Full3D));

            for (int i = 0; i < nodes.Length; i++) 
            {
                // Copying the index gives each callback its own value. The shared loop variable
                // would equal nodes.Length by the time the callbacks run.
                var node = i;
                // Callbacks are inserted at absolute times and run alongside the path; for
                // example, five nodes light at 0, 0.2, 0.4, 0.6 and 0.8 seconds.
                sequence.InsertCallback(i * 0.2f, () => {
                    nodes[node].dotImage.sprite = nodes[node].dotSprites[0];
                    nodes[node].lightImage.gameObject.SetActive(true);
                });
            }
            sequence.AppendCallback(() =>
                {
                    princeHead.sprite = headSprites[1];
                    princeHead.transform.localScale = new Vector2(0, 0);
                });
            sequence.Append(princeHead.transform.DOScale(1, 0.15f));
            
            // With five nodes, the sequence lasts 2 + 0.15 + 1.5 = 3.65 seconds before OnComplete.
            sequence.AppendInterval(1.5f);

          
            sequence.OnComplete(() => 
                {
                    Close ();
                    if (currentParam.Callback != null)
                    {
                        currentParam.Callback();
                    }

                });
        }
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }

}
