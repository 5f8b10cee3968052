/*
 * Shows a short message popup that fades in, holds, fades out and destroys itself, with only one
 * popup alive at a time.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class TipController : MonoBehaviour
{
	public static TipController instance;
	public RectTransform tipContainer;
	public GameObject tipPrefab;

	Sequence tweener;
	GameObject tip;

	void Awake ()
	{
		instance = this;
	}
	
	/// <summary>
	/// Any previous tip is killed first; the fades last 0.2 s in, 1 s of hold and 0.5 s out, about
	/// 1.7 s in all.
	/// </summary>
	public void ShowTip (string message)
	{
		KillTween ();
		// The prefab needs a Text child and a CanvasGroup, since both are read without null
		// checks.
		tip = GameObject.Instantiate<GameObject> (tipPrefab);
		tip.transform.SetParent (tipContainer, false);
		tip.GetComponentInChildren<Text> ().text = message;
		tweener = DOTween.Sequence ();
		CanvasGroup cg = tip.GetComponent<CanvasGroup> ();
		cg.alpha = 0;
		tweener.Append (cg.DOFade (1, 0.2f));
		tweener.Append (cg.DOFade (0, 0.5f).SetDelay (1));
		tweener.OnComplete (() => {
			Destroy (tip);
			tip = null;
		});
	}

    void KillTween()
    {
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
        if (null != tip)
        {
            Destroy(tip);
            tip = null;
        }
    }
}
