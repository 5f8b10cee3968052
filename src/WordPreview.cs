using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the word being swiped above the letter wheel. Word keeps the letters as given, while the
/// text masks the hidden letter with "?"; the last instance to wake becomes the shared one.
/// </summary>
public class WordPreview : MonoBehaviour
{
    public static WordPreview instance;

    public Text text;
    public CanvasGroup canvasGroup;

    private Tweener tweener;

    public string Word { get; private set; }

    void Awake()
    {
        instance = this;
        if (null == canvasGroup)
            canvasGroup = GetComponent<CanvasGroup>();
        if (null != canvasGroup)
            canvasGroup.alpha = 0f;
    }

    void OnDestroy()
    {
        KillTween();
        if (instance == this)
            instance = null;
    }

    public void SetText(string value)
    {
        SetLetters(value, null, false);
    }

    /// <summary>
    /// With isHideChar, each letter equal to hiddenChar (ignoring case) shows as "?".
    /// </summary>
    public void SetLetters(string word, string hiddenChar, bool isHideChar)
    {
        Word = word;
        string shown = word ?? string.Empty;
        if (isHideChar && !string.IsNullOrEmpty(hiddenChar))
        {
            char[] chars = shown.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (StringUtil.IsEqualToIgnoreCase(chars[i].ToString(), hiddenChar))
                    chars[i] = '?';
            }
            shown = new string(chars);
        }
        if (null != text)
            text.text = shown;
    }

    public void FadeIn()
    {
        Fade(1f, 0.1f);
    }

    public void FadeOut()
    {
        Fade(0f, 0.3f);
    }

    private void Fade(float alpha, float duration)
    {
        KillTween();
        if (null != canvasGroup)
            tweener = canvasGroup.DOFade(alpha, duration);
    }

    private void KillTween()
    {
        if (tweener != null)
        {
            tweener.Kill(false);
            tweener = null;
        }
    }
}
