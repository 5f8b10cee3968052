/*
 * Writes a given word into a serialized text field for display.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraWordItem : MonoBehaviour
{
    [SerializeField]
    protected Text wordText;

    public void SetData(string word)
    {
        wordText.text = word;
    }
}
