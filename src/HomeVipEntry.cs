/*
 * Shows a home-screen entry and plays an entrance. Each activation resets the container to its
 * first-recorded x, pauses, slides it left, then starts the particle system and light rotation.
 * Deactivating only hides the object.
 */
using DG.Tweening;
using UnityEngine;

public class HomeVipEntry : MonoBehaviour {
    [SerializeField]
    private ParticleSystem system;
    [SerializeField]
    private RotateAnimate lightRotateAnim;
    [SerializeField]
    private RectTransform containerTransform;
    
    private Sequence sequence;
    /// <summary>
    /// Nullable so the resting x is captured only once, on the first StartAnim. Later runs snap
    /// back to it before sliding, so repeated shows don't pile up offsets. For example, a rest x of
    /// 0 always tweens from 0 to -179.
    /// </summary>
    private float? restPosX;
    public void SetActive(bool isActive) {
        if(isActive) {
            gameObject.SetActive(true);
            StartAnim();
        } else {
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Waits 0.5 s, then slides the container 179 units left over 0.2 s, measured from the position
    /// it had when first shown.
    /// </summary>
    public void StartAnim() {
        sequence = DOTween.Sequence();
        if (restPosX == null) {
            restPosX = containerTransform.anchoredPosition.x;
        }
        var posX = restPosX.Value;
        containerTransform.anchoredPosition = new Vector2(posX, containerTransform.anchoredPosition.y);
        var width = containerTransform.sizeDelta.x;
        sequence.AppendInterval(0.5f);
        sequence.Append(containerTransform.DOAnchorPosX(posX - 179f, 0.2f).SetEase(Ease.OutQuart));
        // Particles and light rotation start only after the slide finishes.
        sequence.OnComplete(() => {
            StartLightRotationAndParticle();
        });
    }

    /// <summary>
    /// Unity's bool check on the references skips whichever of the two is unassigned or destroyed.
    /// </summary>
    private void StartLightRotationAndParticle() {
        if (system) {
            system.Play();
        }

        if (lightRotateAnim) {
            lightRotateAnim.Run();
        }
    }

    /// <summary>
    /// Destroys the particle system component and stops the light rotation along with the entry.
    /// </summary>
    private void OnDestroy() {
        if (system) {
            Destroy(system);
        }

        if (lightRotateAnim) {
            lightRotateAnim.Stop();
        }
    }
}
