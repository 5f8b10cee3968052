/*
 * Shows or hides a hint button with a bounce animation and scales a particle effect by how many
 * rewarded videos have been watched. SetActive runs the BounceRightAnim, then refreshes the effect
 * from VideoRewardUtil's current count through OnCountChanged.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class FreeHintButton : MonoBehaviour
{
    #region Methods for animation
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            this.gameObject.SetActive(true);

            BounceRightAnim bounce = this.GetComponent<BounceRightAnim>();
            bounce.Show();
        }
        else
        {
            BounceRightAnim bounce = this.GetComponent<BounceRightAnim>();
            // Deactivation waits for the dismiss animation's callback, so the bounce-out can play
            // on an active object.
            bounce.Dismiss(() =>
            {
                this.gameObject.SetActive(false);
            });
        }

        // Runs on both show and hide, so the effect is refreshed even while the button is being
        // dismissed.
        this.OnCountChanged(VideoRewardUtil.Instance.Count);
    }
    #endregion

    public void OnCountChanged(int watchCount)
    {
        // Pausing and switching the light off first puts every call in the same start state; only
        // the first band turns the light back on.
        this.system.Pause();
        this.lightRotateAnim.Stop();
        this.lightRotateAnim.gameObject.SetActive(false);
        ParticleSystem.EmissionModule emission = this.system.emission;
        // Bands: count 0 (or negative) gives 6 per second plus the spinning light, 1–2 gives 4,
        // 3–5 gives 2, and 6 or more gives none; for example, count 4 gives 2.
        if (watchCount < 1)
        {
            emission.rateOverTime = 6f;
            this.lightRotateAnim.gameObject.SetActive(true);
            this.lightRotateAnim.Run();
        }
        else if (watchCount < 3)
        {
            emission.rateOverTime = 4f;
        }
        else if (watchCount < 6)
        {
            emission.rateOverTime = 2f;
        }
        else
        {
            emission.rateOverTime = 0f;
        }
        this.system.Play();
    }

    [SerializeField]
    private ParticleSystem system;
    [SerializeField]
    private RotateAnimate lightRotateAnim;
}
