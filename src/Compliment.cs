/*
 * Acts as the scene-wide entry point for compliment popups through a static instance. Show and
 * ShowRandom pick a type. ShowWithType instantiates the first prefab of that type under container
 * and starts it, and only the latest popup is kept for Hide. The ShowSuccessAnimation overloads
 * credit diamonds, report the change and play the diamond animation.
 */
using UnityEngine;

public class Compliment : MonoBehaviour
{
	public enum ComplimentType
	{
		Yes,
		Great,
		Awesome,
		Amazing,
		MakeIt
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null outside this object's lifetime.
	/// </summary>
	public static Compliment instance;

	public RectTransform container;

	public AddDiamonds addDiamonds;

	public ComplimentItemBase[] compliments;

	private ComplimentItemBase item;

	private void Awake()
	{
		instance = this;
		if (null == container)
		{
			container = GetComponent<RectTransform>();
		}
	}

	private void OnDestroy()
	{
		instance = null;
		Hide();
	}

	public void Show(ComplimentType type)
	{
		if (IsAvailable2Show())
		{
			ShowWithType(type);
		}
	}

	public void ShowRandom()
	{
		if (!IsAvailable2Show())
		{
			return;
		}
		// The integer Random.Range excludes its upper bound, so only cases 0 to 3 occur. MakeIt is
		// never picked at random.
		switch (Random.Range(0, 4))
		{
		case 0:
			ShowWithType(ComplimentType.Yes);
			break;
		case 1:
			ShowWithType(ComplimentType.Great);
			break;
		case 2:
			ShowWithType(ComplimentType.Awesome);
			break;
		case 3:
			ShowWithType(ComplimentType.Amazing);
			break;
		}
	}

	private void ShowWithType(ComplimentType type)
	{
		for (int i = 0; i < compliments.Length; i++)
		{
			if (compliments[i].type == type)
			{
				// Any earlier popup is not hidden. Its reference is simply overwritten, and it
				// keeps playing until its own sequence destroys it.
				item = Object.Instantiate(compliments[i], container);
				item.Show();
				break;
			}
		}
	}

	public void Hide()
	{
		if (null != item)
		{
			item.Hide();
			item = null;
		}
	}

	private bool IsAvailable2Show()
	{
		return true;
	}

	public void ShowSuccessAnimation(string action, int diamonds)
	{
		// Without addDiamonds nothing happens, so the balance changes only when the animation can
		// play.
		if (!(addDiamonds == null))
		{
			CurrencyController.ChangeBalanceBy(diamonds, false);
			ReportHelper.BalanceChange("compliment", diamonds);
			PlatformUtils.ReportDebugEvent("compliment", action, $"{diamonds}");
			addDiamonds.DoAddDiamondsAction(diamonds, null);
			ReportHelper.Compliment(action, diamonds);
		}
	}

	/// <summary>
	/// A call with just two arguments binds to the overload above, because C# prefers the candidate
	/// that needs no default parameters. This one runs only when a transform is passed, reports
	/// under "findHiddenChar" and skips ReportHelper.Compliment.
	/// </summary>
	public void ShowSuccessAnimation(string action, int diamonds, Transform transform = null)
	{
		if (!(addDiamonds == null))
		{
			CurrencyController.ChangeBalanceBy(diamonds, false);
			ReportHelper.BalanceChange("findHiddenChar", diamonds);
			PlatformUtils.ReportDebugEvent("findHiddenChar", action, $"{diamonds}");
			addDiamonds.DoAddDiamondsAction(diamonds, transform);
		}
	}
}
