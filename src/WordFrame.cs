/*
 * Holds a single word and shows it in its Text label; SetWord updates both the stored value and
 * the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordFrame : MonoBehaviour
{
	public Transform dotTransorm;

	public Text wordText;

	public string Word
	{
		get;
		private set;
	}

	public WordFrame()
	{
	}

	public void SetWord(string word)
	{
		this.Word = word;
		this.wordText.GetComponent<Text>().text = word;
	}
}
