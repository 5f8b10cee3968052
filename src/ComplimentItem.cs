/*
 * A compliment popup that grows its container along an animation curve while fading in. It awards
 * diamonds partway through, fades out at the end and then destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ComplimentItem : ComplimentItemBase
{
	public AnimationCurve curve;

	public CanvasGroup canvasGroup;

	public Image backgroundImage;

	public Image complimentImage;

	public ParticleSystem particles;

	public float complimentRotation;

	protected override void Awake()
	{
		base.Awake();
		if (null == canvasGroup)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}
	}

	public override void Show()
	{
		base.Show();
		canvasGroup.alpha = 0f;
		container.anchoredPosition = Vector2.zero;
		// It starts at zero x and y scale, with z at 1, so the curve scales it up from nothing.
		container.localScale = Vector3.forward;
		backgroundImage.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
		// Position and rotations are reset on each Show.
		complimentImage.rectTransform.anchoredPosition = new Vector2(0f, 60f);
		complimentImage.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
		particles.Play();
		tween = DOTween.Sequence();
		// Timeline: the scale runs from 0s to 1.5s along curve. The fade-in covers the first 0.3s.
		// The fade-out is inserted at 1.2s so it ends with the scale, and diamonds are awarded at
		// 0.8s.
		tween.Append(container.DOScale(Vector3.one, 1.5f).SetEase(curve));
		tween.Join(canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Flash));
		tween.Insert(1.2f, canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Flash));
		tween.InsertCallback(0.8f, delegate
		{
			AddDiamonds();
		});
		tween.OnComplete(OnTweenComplete);
	}

	private void OnTweenComplete()
	{
		DestroySelf();
	}
}
