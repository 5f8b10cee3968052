/*
 * A pooled word block that the snake runs into: it shows a word that loses one letter per hit,
 * fades out on match, hit-out or miss, and reports contact through the global dispatcher. The
 * count field drives both the displayed text and whether the block is still live.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class NewSnakeBlock : MonoPoolObject
{
	[SerializeField]
	protected CanvasGroup canvasGroup;

	[SerializeField]
	protected Image bgImage;

	[SerializeField]
	protected Text wordText;

	[SerializeField]
	protected Sprite[] bgSpriets;

	[SerializeField]
	protected BoxCollider2D blockCollider;

	[SerializeField]
	protected BoxCollider2D barrierCoillider;

	protected Sequence tweener;

	/// <summary>
	/// Hits left before the block vanishes: the word length, or 1 for a blank cell; -1 once
	/// matched, faded or destroyed, which is what isAlive tests.
	/// </summary>
	protected int count;

	protected float time;

	public bool IsWhiteBlank
	{
		get;
		protected set;
	}

	public GameCell cellInfo
	{
		get;
		protected set;
	}

	public NewSnakeBlock()
	{
	}

	public void SetSize(Vector2 size)
	{
		this.myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
		this.myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
		this.blockCollider.size = size;
		Vector2 barrierSize = this.barrierCoillider.size;
		barrierSize.x = size.x;
		this.barrierCoillider.size = barrierSize;
	}

	/// <summary>
	/// Resets all per-use state (tween, count, text, sprite, alpha) so a block taken back from the
	/// pool does not show its previous cell.
	/// </summary>
	public void SetData(GameCell answerInfo)
	{
		this.cellInfo = answerInfo;
		this.tweener.Kill(false);
		this.tweener = null;
		this.IsWhiteBlank = string.IsNullOrEmpty(this.cellInfo.Word);
		this.count = (this.IsWhiteBlank ? 1 : this.cellInfo.Word.Length);
		this.wordText.text = this.cellInfo.Word;
		this.bgImage.sprite = this.bgSpriets[0];
		this.bgImage.SetAlpha(1f);
		this.canvasGroup.alpha = 1f;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Snake") && this.isAlive())
		{
			this.time = Time.time;
			Reg.EventDispatcher.DispatchEventWith<NewSnakeBlock>("snakeCollision", this);
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.CompareTag("Snake") && this.isAlive())
		{
			float elapsed = Time.time - this.time;
			// While contact lasts, a further collision is sent every 0.2 s, so the block keeps
			// losing letters as long as the snake pushes against it.
			if (elapsed >= 0.2f)
			{
				this.time = Time.time;
				Reg.EventDispatcher.DispatchEventWith<NewSnakeBlock>("snakeCollision", this);
			}
		}
	}

	public override void OnKill()
	{
		base.OnKill();
		this.tweener.Kill(false);
		this.tweener = null;
	}

	public void Match()
	{
		this.count = -1;
		this.tweener = DOTween.Sequence();
		this.tweener.Append(this.canvasGroup.DOFade(0f, 0.25f));
	}

	public void Disappear()
	{
		this.count = -1;
		this.tweener = DOTween.Sequence();
		this.tweener.Append(this.canvasGroup.DOFade(0f, 0.25f));
	}

	/// <summary>
	/// Swaps to the third sprite and pulses its alpha 0.5 to 1 to 0.5 four times (0.45 s per loop,
	/// about 1.8 s in all) before invoking callback.
	/// </summary>
	public void FadeOut(TweenCallback callback = null)
	{
		this.count = -1;
		this.bgImage.sprite = this.bgSpriets[2];
		this.bgImage.SetAlpha(0.5f);
		this.tweener = DOTween.Sequence();
		this.tweener.Append(this.bgImage.DOFade(1f, 0.25f));
		this.tweener.Append(this.bgImage.DOFade(0.5f, 0.2f));
		this.tweener.SetLoops<Sequence>(4);
		if (callback != null)
		{
			this.tweener.OnComplete<Sequence>(callback);
		}
	}

	/// <summary>
	/// Returns the amount the zone removes from the snake. A blank block costs 3 and vanishes at
	/// once; otherwise each hit drops the last letter, e.g. "CAT" shows "CA", then "C", then
	/// disappears on the third hit, each time returning 1.
	/// </summary>
	public int Collide()
	{
		if (this.IsWhiteBlank)
		{
			this.count = -1;
			this.Disappear();
			return 3;
		}
		this.count--;
		if (this.count > 0)
		{
			this.wordText.text = this.cellInfo.Word.Substring(0, this.count);
		}
		else
		{
			this.Disappear();
		}
		return 1;
	}

	public bool isAlive()
	{
		return this.count >= 0;
	}
}
