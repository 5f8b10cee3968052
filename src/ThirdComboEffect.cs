using UnityEngine;

/// <summary>
/// Shows or hides the third combo effect, whose two rotate animations run only while it is shown.
/// IsRunning makes sure they start once per Show and stop once per Hide.
/// </summary>
public class ThirdComboEffect : MonoBehaviour
{
	public RotateAnimate rotateAnimA;

	public RotateAnimate rotateAnimB;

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
			// Repeated Show calls skip this block, so the rotations are not restarted while
			// already running.
			IsRunning = true;
			rotateAnimA.Run();
			rotateAnimB.Run();
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		if (IsRunning)
		{
			IsRunning = false;
			rotateAnimA.Stop();
			rotateAnimB.Stop();
		}
	}
}
