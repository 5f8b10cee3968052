/*
 * The shared base for compliment popups. Awake reads the diamond reward for this type from the
 * server's compliment trigger config and falls back to built-in defaults. AddDiamonds raises an
 * event carrying action and diamonds. DestroySelf kills the running sequence and destroys the
 * GameObject only once.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;

public abstract class ComplimentItemBase : MonoBehaviour
{
	public Compliment.ComplimentType type;

	public RectTransform container;

	public string action;

	/// <summary>
	/// Not saved with the prefab; it is always set in Awake.
	/// </summary>
	[System.NonSerialized]
	public int diamonds;

	protected Sequence tween;

	protected bool isDestroyed;

	protected virtual void Awake()
	{
		if (null == container)
		{
			container = GetComponent<RectTransform>();
		}
		JSONNode serverTrigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("compliment");
		switch (type)
		{
		case Compliment.ComplimentType.Yes:
			// When a key is missing, the defaults are Yes 0, Great 1, Awesome 2, Amazing 4 and
			// MakeIt 3. Only MakeIt also checks that the inner diamonds key exists.
			diamonds = ((serverTrigger["yes"] != null) ? serverTrigger["yes"]["diamonds"].AsInt : 0);
			break;
		case Compliment.ComplimentType.Great:
			diamonds = ((serverTrigger["great"] != null) ? serverTrigger["great"]["diamonds"].AsInt : 1);
			break;
		case Compliment.ComplimentType.Awesome:
			diamonds = ((serverTrigger["awesome"] != null) ? serverTrigger["awesome"]["diamonds"].AsInt : 2);
			break;
		case Compliment.ComplimentType.Amazing:
			diamonds = ((serverTrigger["amazing"] != null) ? serverTrigger["amazing"]["diamonds"].AsInt : 4);
			break;
		case Compliment.ComplimentType.MakeIt:
			diamonds = ((serverTrigger["you_make_it"] != null && serverTrigger["you_make_it"]["diamonds"] != null) ? serverTrigger["you_make_it"]["diamonds"].AsInt : 3);
			break;
		default:
			diamonds = 0;
			break;
		}
	}

	public virtual void Show()
	{
		base.gameObject.SetActive(value: true);
	}

	public virtual void Hide()
	{
		DestroySelf();
	}

	public void AddDiamonds()
	{
		// A zero or negative reward raises no event, so Yes with its default of 0 awards nothing.
		if (diamonds > 0)
		{
			Reg.EventDispatcher.DispatchEvent(new AppEvent<string, int>("addDiamondsAction", action, diamonds));
		}
	}

	protected virtual void OnDestroy()
	{
		DestroySelf();
	}

	protected void DestroySelf()
	{
		KillTween();
		// DestroySelf can be reached from Hide, from tween completion and again from OnDestroy
		// once Object.Destroy runs, so the flag makes the destroy happen only once.
		if (!isDestroyed)
		{
			isDestroyed = true;
			Object.Destroy(base.gameObject);
		}
	}

	private void KillTween()
	{
		tween.Kill();
		tween = null;
	}
}
