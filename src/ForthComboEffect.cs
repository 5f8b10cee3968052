using UnityEngine;

/// <summary>
/// Shows or hides the fourth combo effect by activating its GameObject, with IsRunning following
/// the visible state.
/// </summary>
public class ForthComboEffect : MonoBehaviour
{
	public bool IsRunning
	{
		get;
		private set;
	}

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		if (!IsRunning)
		{
			IsRunning = true;
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		if (IsRunning)
		{
			IsRunning = false;
		}
	}
}
