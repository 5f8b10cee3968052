/*
 * Plays a one-shot compliment popup. Show resets the panel and each image, then builds one DOTween
 * sequence: the word, the background and four corner pieces pop in, diamonds are awarded, and
 * after a pause everything shrinks, fades and lifts before the object destroys itself. The
 * sequence is kept in the inherited tween field, which DestroySelf kills, so destroying the popup
 * early also stops the animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Awesome : ComplimentItemBase
{
	public CanvasGroup canvasGroup;

	public Image backgroundImage;

	public Image complimentImage;

	public Image leftUpImage;

	public Image leftDownImage;

	public Image rightUpImage;

	public Image rightDownImage;

	public ParticleSystem particles;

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
		canvasGroup.alpha = 1f;
		container.anchoredPosition = Vector2.zero;
		container.localScale = Vector3.one;
		// Vector3.forward is (0, 0, 1). Each image starts with zero x and y scale, so it is
		// invisible until its scale tween runs, while z stays 1.
		backgroundImage.rectTransform.localScale = Vector3.forward;
		complimentImage.rectTransform.localScale = Vector3.forward;
		leftUpImage.rectTransform.localScale = Vector3.forward;
		leftDownImage.rectTransform.localScale = Vector3.forward;
		rightUpImage.rectTransform.localScale = Vector3.forward;
		rightDownImage.rectTransform.localScale = Vector3.forward;
		tween = DOTween.Sequence();
		Sequence sequence = DOTween.Sequence();
		// The word pops in first, from 0s to 0.5s. OutBack overshoots slightly before it settles
		// at full size.
		sequence.Append(complimentImage.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		tween.Append(sequence);
		Sequence sequence2 = DOTween.Sequence();
		sequence2.Append(backgroundImage.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
		// The background starts at 0.2s and ends at 0.5s.
		tween.Insert(0.2f, sequence2);
		Sequence sequence3 = DOTween.Sequence();
		// The corner pieces tween together and overshoot to 1.2. Negative x or y mirrors the same
		// sprite into the other three corners, so each sign must stay as written.
		sequence3.Append(leftUpImage.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).SetEase(Ease.OutBack)).Join(leftDownImage.rectTransform.DOScale(new Vector3(1.2f, -1.2f, 1f), 0.3f).SetEase(Ease.OutBack)).Join(rightUpImage.rectTransform.DOScale(new Vector3(-1.2f, 1.2f, 1f), 0.3f).SetEase(Ease.OutBack))
			.Join(rightDownImage.rectTransform.DOScale(new Vector3(-1.2f, -1.2f, 1f), 0.3f).SetEase(Ease.OutBack));
		// The corner group runs from 0.3s to 0.6s, so the callback appended next fires at about
		// 0.6s.
		tween.Insert(0.3f, sequence3);
		tween.AppendCallback(AddDiamonds);
		// The pause ends at about 1.6s. The joined tweens shrink the pieces, fade the group out
		// over 0.3s and move the container up 250 units. The sequence ends after the longest 0.45s
		// tween, about 2.05s in total.
		tween.AppendInterval(1f).Append(complimentImage.rectTransform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.45f).SetEase(Ease.InFlash))
			.Join(backgroundImage.rectTransform.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.35f).SetEase(Ease.InFlash))
			.Join(canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Flash))
			.Join(container.DOAnchorPosY(250f, 0.35f).SetEase(Ease.InOutBack))
			.Join(leftUpImage.rectTransform.DOScale(Vector3.one, 0.45f).SetEase(Ease.InFlash))
			.Join(leftDownImage.rectTransform.DOScale(new Vector3(1f, -1f, 1f), 0.45f).SetEase(Ease.InFlash))
			.Join(rightUpImage.rectTransform.DOScale(new Vector3(-1f, 1f, 1f), 0.45f).SetEase(Ease.InFlash))
			.Join(rightDownImage.rectTransform.DOScale(new Vector3(-1f, -1f, 1f), 0.45f).SetEase(Ease.InFlash));
		// Completion removes the popup, so each Show is a one-time use of this instance.
		tween.OnComplete(OnTweenComplete);
		particles.Play();
	}

	private void OnTweenComplete()
	{
		DestroySelf();
	}
}
