/*
 * Shows one letter as a sprite. It picks alphabet[letter - 'A'], or the array's last sprite when
 * hidden, and hides the image when the letter is null.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 字母与图片进行一一对应 有顺序的
/// </summary>
public class Alphabet : MonoBehaviour
{
    public Sprite[] alphabet;
    public Image targetImage;

    protected string letter;
    protected char currentChar;
    public bool isHidden = false;

    protected virtual void Awake()
    {
        if (null == targetImage)
        {
            targetImage = this.GetComponent<Image>();
        }
    }

    public void SetLetter(string value,bool isHidden = false)
    {
        letter = value;
        if (letter != null)
        {
            // Only the first character is used. It must be uppercase and must map inside the
            // sprite array; an empty string throws.
            currentChar = letter[0];
            if (isHidden)
            {
                targetImage.sprite = alphabet[alphabet.Length - 1]; 
            }
            else
            {
                targetImage.sprite = alphabet[currentChar - 'A'];  
            }            
            this.isHidden = isHidden;
            targetImage.gameObject.SetActive(true);
        }
        else
        {
            targetImage.gameObject.SetActive(false);
        }
    }

    public string GetLetter()
    {
        return letter;
    }
}
