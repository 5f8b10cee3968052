/*
 * A word label that starts pale yellow at half opacity. SetAlpha changes only the transparency and
 * keeps the tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectWordText : MonoBehaviour
{
	public RectTransform myTransform;

	[SerializeField]
	protected Text wordText;

	public void SetWord(string word)
	{
		wordText.text = word;
		wordText.color = new Color(1f, 0.99607843f, 0.74509805f, 0.5f);
	}

	public void SetAlpha(float alpha)
	{
		Color color = wordText.color;
		wordText.color = new Color(color.r, color.g, color.b, alpha);
	}
}
