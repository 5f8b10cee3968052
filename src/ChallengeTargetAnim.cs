/*
 * Shows a challenge banner with either a score target or a snake target. Play chooses which target
 * is visible, then after half a second the banner slides to the centre, holds, exits to the
 * mirrored side and snaps back. The mask image fades out alongside the banner. When both finish,
 * the mask is hidden and the callback registered through OnSetActiveFalseAction runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChallengeTargetAnim : MonoBehaviour
{
    [SerializeField]
    private GameObject challengeTargetMask;

    private Image maskImage;

    [SerializeField]
    private GameObject challenge;

    [SerializeField]
    private GameObject scoreTarget;

    [SerializeField]
    private GameObject snakeTarget;

    /// <summary>
    /// Only 1 selects the snake target; any other value shows the score target.
    /// </summary>
    [SerializeField]
    private int isSnake;

    private Action onSetActiveFalse;
    private float startX;

    private void Awake()
    {
        maskImage = challengeTargetMask.GetComponent<Image>();

        // The banner exits at -startX, on the side opposite where it starts.
        startX = challenge.transform.localPosition.x;
    }

    public void Play(int snake = 0)
    {
        isSnake = snake;

        if (isSnake == 1)
        {
            scoreTarget.SetActive(false);
            snakeTarget.SetActive(true);
        }
        else
        {
            scoreTarget.SetActive(true);
            snakeTarget.SetActive(false);
        }

        Invoke("StartTarget", 0.5f);
    }

    private void StartTarget()
    {
        var seq1 = DOTween.Sequence();
        seq1.Append(challenge.transform.DOLocalMoveX(0, 0.3f));
        // SetDelay inside the sequence holds the banner at the centre for 2 seconds before it
        // leaves.
        seq1.Append(challenge.transform.DOLocalMoveX(-startX, 0.3f).SetDelay(2));
        // A zero-length move puts the banner back at its start for the next Play.
        seq1.Append(challenge.transform.DOLocalMoveX(startX, 0));

        var seq2 = DOTween.Sequence();
        // The 2.3s delay is the 0.3s entry plus the 2s hold, so the fade runs alongside the exit.
        seq2.Append(maskImage.DOFade(0, 0.3f).SetDelay(2.3f));
        // Alpha is set back to 0.5 instantly once the fade ends.
        seq2.Append(maskImage.DOFade(0.5f, 0));

        var seq = DOTween.Sequence();
        seq.Append(seq1);
        // Joined, so both sub-sequences run in parallel and OnComplete waits for the longer one.
        seq.Join(seq2);
        seq.OnComplete(() =>
        {
            challengeTargetMask.SetActive(false);
            if (onSetActiveFalse != null)
                onSetActiveFalse();
        });
    }

    public void OnSetActiveFalseAction(Action callback)
    {
        // Only one callback is held; a later call replaces it.
        onSetActiveFalse = callback;
    }
}
