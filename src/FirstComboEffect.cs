/*
 * Shows or hides the first combo effect by activating its GameObject, with IsRunning following the
 * visible state. Repeated Show or Hide calls only reassert the active state.
 */
using UnityEngine;

public class FirstComboEffect : MonoBehaviour
{
	public ParticleSystem system;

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
