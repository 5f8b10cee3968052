/*
 * A level-progress dot that turns its highlight image on or off and starts or stops an alpha
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDot : MonoBehaviour {
    public RectTransform myRectTransform;
    
    [SerializeField]
    protected Image dotImage;
    
    [SerializeField]
    protected Image lightImage;
    
    [SerializeField]
    protected ImageAlphaAnimate imageAlphaAnimate;

    // make the node to be bright, or normal-looking
    public void Lighten(bool lighten, bool animated) {
        if (lighten) {
            lightImage.gameObject.SetActive(true);
        } else {
            lightImage.gameObject.SetActive(false);
        }
        
        // The animation flag is independent of lighten, so a dot can pulse while its light image
        // is hidden.
        if (animated) {
            imageAlphaAnimate.Run();
        } else {
            imageAlphaAnimate.Stop();
        }
    }
}
