/*
 * Breaks a heart apart: its halves rotate 70 degrees outward and fade over 0.3s, then the object
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoseHeart : MonoBehaviour {
	public Image leftHeartImage;
	public Image rightHeartImage;

	private void Start() {
		leftHeartImage.transform.DORotate (new Vector3 (0, 0, 70), 0.3f);
		rightHeartImage.transform.DORotate (new Vector3 (0, 0, -70), 0.3f);
		leftHeartImage.DOFade (0, 0.3f);
		rightHeartImage.DOFade (0, 0.3f).OnComplete (() => {
			Destroy (gameObject);
		});

	}
}
