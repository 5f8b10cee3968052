/*
 * Plays a reward effect: it spawns one to five diamond copies at a start point, bursts each one to
 * a random offset and flies it into a target point. It then fires a sound, a currency event and
 * particles, timed to the first and last arrivals. All flights run side by side inside one DOTween
 * sequence after a 0.2 s delay.
 */
using UnityEngine;
using DG.Tweening;
using static Reg;

public class AddDiamonds : MonoBehaviour {
	public Transform fromTransform;//钻石的起始位置 
	public Transform toTransform;//钻石的终点位置
	public GameObject diamondPrefab;//钻石

	public ParticleSystem part1;
	public ParticleSystem part2;

	/// <summary>
	/// When given, transform replaces fromTransform as the spawn parent. Because it hides
	/// Component.transform, this object's own transform is reached through base.transform below.
	/// </summary>
	public void DoAddDiamondsAction(int diamonds,Transform transform = null)
    {
        float scaleDuration = 0.2f;

		float diamondAnimTime = 1.0f;
		float diamondAnimTimeMax = 0.0f; //钻石不是同时飞出去的 会有个时间差，最后回调需要等待最后一颗完成飞行动画
		float diamondAnimTimeMin = 100.0f;
		
		
		// One diamond per three awarded, clamped to 1..5: 2 gives 0 and then 1, 10 gives 3, and 30
		// gives 5.
		int count = diamonds / 3;
		if (count <= 0)
        {
			count = 1;
		}
		else if(count > 5)
        {
			count = 5;
		}
		
		Sequence s = DOTween.Sequence();
		s.AppendInterval(0.2f);
		for (int i = 0; i < count; i++) 
		{
			// Flight time ranges from 0.5 to 1.25 s. The running min and max of these times are
			// tracked to time the callbacks below.
			float animTime = diamondAnimTime + Random.Range(-diamondAnimTime/2,diamondAnimTime/4);
			diamondAnimTimeMax = diamondAnimTimeMax < animTime ? animTime : diamondAnimTimeMax;
            diamondAnimTimeMin = diamondAnimTimeMin > animTime ? animTime : diamondAnimTimeMin;
			
			GameObject tip = Instantiate (diamondPrefab,transform != null ? transform : fromTransform);
			tip.transform.localPosition = Vector3.zero;
			// SetParent keeps the world position, so the local zero used as the flight target
			// afterwards is toTransform's origin.
			tip.transform.SetParent(toTransform);
			tip.SetActive (true);
			tip.transform.localScale = Vector3.one * Random.Range(0.8f,1.2f);
			
			Sequence tipsSequence = DOTween.Sequence ();
			tipsSequence.Append(tip.transform.DOLocalMove (new Vector3(tip.transform.localPosition.x + Random.Range (-150f, 150f), tip.transform.localPosition.y + Random.Range (-100, 100)), scaleDuration));
			tipsSequence.Append (tip.transform.DOLocalMove (Vector3.zero,animTime));
			tipsSequence.OnComplete (() => {
				Destroy (tip);
			});
			
			// The first flight is appended after the interval, and later ones are joined to it, so
			// all start together.
			if(i == 0)
            {
				s.Append(tipsSequence);
			}
			else
            {
				s.Join (tipsSequence);
			}
		}
		//根据钻石中最长动画时间 加速显示条数目的增加
		var diamondChangeTime = diamondAnimTimeMax-diamondAnimTimeMin;
		// Joined at the first flight's start, this ends when the earliest diamond lands, and the
		// next one ends when the last lands.
		s.Join (base.transform.DOScaleZ (1, scaleDuration + diamondAnimTimeMin).OnComplete (() =>
        {
			SoundHelper.PlaySoundEffect("HangmanDiamond");
			EventDispatcher.DispatchEventWith("animateCurrency", diamondChangeTime);
		}));
		
		s.Join (base.transform.DOScaleZ (1, scaleDuration + diamondAnimTimeMax).OnComplete (
        () => {
			if (part1 != null)
				part1.Play ();
			if (part2 != null)
				part2.Play ();
		}));
    }
}
