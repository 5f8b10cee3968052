/*
 * Drives a progress bar made of a slider and a row of stop images. Stops up to the highest value
 * are shown, the stops whose index is listed are fully lit and the rest are dimmed.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardProgressBar : MonoBehaviour
{
	public Slider slider;

	public Image[] stops;

	public void SetValue(int current, params int[] values)
	{
		// Sorting puts the maximum last. This sorts the caller's array in place.
		Array.Sort(values);
		int stopCount = stops.Length;
		int maxValue = ((values.Length > 0) ? values[values.Length - 1] : 0);
		// Example: 5 stops, current 1, values {3, 0}. The max is 3, so stops 0 to 3 are shown, 0
		// and 3 are white, 1 and 2 are at 30% alpha, stop 4 is hidden, and the slider is set to
		// 3/4 = 0.75.
		maxValue = ((maxValue <= current) ? current : maxValue);
		for (int i = 0; i < stopCount; i++)
		{
			if (i <= maxValue)
			{
				stops[i].gameObject.SetActive(value: true);
				if (CollectionHelper.Exists(values, (int x) => x == i))
				{
					stops[i].color = Color.white;
				}
				else
				{
					stops[i].color = new Color(1f, 1f, 1f, 0.3f);
				}
			}
			else
			{
				stops[i].gameObject.SetActive(value: false);
			}
		}
		slider.value = (float)maxValue * 1f / (float)(stopCount - 1);
	}
}
