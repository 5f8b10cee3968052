/*
 * Shows a "Perfect xN" banner that fades in, pops its side images, holds, fades out, then hides
 * itself and clears its particles.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PerfectItem : MonoBehaviour {

	public RectTransform myTransform;
	public CanvasGroup canvasGroup;
	public Image leftImage;
	public Image rightImage;
	public Text text;
	public ParticleSystem particleSystem;

	private Sequence tweener;

	public void Show(int count){
		tweener.Kill ();
		tweener = null;

		text.text = "Perfect x" + count.ToString ();
		canvasGroup.alpha = 0f;
		myTransform.localScale = Vector3.one;
		// Zero x and y scale hides the side images until the pop tween grows them.
		leftImage.rectTransform.localScale = Vector3.forward;
		rightImage.rectTransform.localScale = Vector3.forward;
		gameObject.SetActive (true);

		tweener = DOTween.Sequence ();
		tweener.Append(canvasGroup.DOFade(1f, 0.15f));

		var scaleTweener = DOTween.Sequence ();
		scaleTweener.Append (leftImage.rectTransform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack));
		scaleTweener.Join (rightImage.rectTransform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack));
		// Inserted at 0.3s, after the 0.15s fade-in, so the pop runs from 0.3s to 0.6s. The 1s
		// hold then starts at 0.6s and the exit ends at 1.8s.
		tweener.Insert (0.3f, scaleTweener);
		tweener.AppendInterval (1f);
		tweener.Append(canvasGroup.DOFade(0f, 0.2f).SetEase(Ease.Flash));
		tweener.Join(leftImage.rectTransform.DOScale (new Vector3 (0.25f,0.25f,1f), 0.2f).SetEase (Ease.InFlash));
		tweener.Join(rightImage.rectTransform.DOScale (new Vector3 (0.25f,0.25f,1f), 0.2f).SetEase (Ease.InFlash));

		particleSystem.Play ();
		tweener.OnComplete (OnTweenComplete);
	}
	/// <summary>
	/// Can be called to cut the banner short; Kill without completing does not fire the completion
	/// callback.
	/// </summary>
	public void Hide(){
		tweener.Kill ();
		tweener = null;
		particleSystem.Clear ();
		gameObject.SetActive (false);
	}

	private void OnTweenComplete(){
		Hide ();
	}
}
