/*
 * Shows a message with a live countdown. Init sets the text and starts CountDown, whose OnTick
 * (hooked in Awake) writes the remaining time, clamped at zero, through DateTimeUtil.FormatTime.
 * OnDestroy stops the countdown.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class BannerImageUtils : MonoBehaviour
{
	public Text msgText;

	public Text timeText;

	public CountDown countDown;

	public void Init(double time, string msg)
	{
		msgText.text = msg;
		countDown.StartCountDown(time, autoRun: true);
	}

	private void Awake()
	{
		countDown.OnTick = OnCountDown;
	}

	private void OnDestroy()
	{
		countDown.StopCountDown();
	}

	private void OnCountDown(double time)
	{
		if (time < 0.0)
		{
			time = 0.0;
		}
		timeText.text = DateTimeUtil.FormatTime(time);
	}
}
