/*
 * A single letter tile. It draws its letter through an Alphabet, drawing it in hidden form when
 * the letter matches the given hidden character. It plays two particle systems when it explodes.
 * The particle objects are switched off and cleared on Awake, on every SetLetter and on Recycle,
 * so a reused tile starts with no leftover effect. ExplodeShowHiddenChar later redraws the letter
 * without the hidden form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LetterBox : MonoBehaviour {
    
    public RectTransform myRectTransform;
    public Image bgImage;
    public Alphabet alphabet;
    public ParticleSystem system;
    public ParticleSystem systemSphere;
    private string letter;
    /// <summary>
    /// The character that is drawn hidden when SetLetter is called with isHideChar set.
    /// </summary>
    private string hiddenChar;
    
    public Animator flipAnim;
    
    public string Letter {
        get { return letter; }
    }
    
    public int Index { get; private set; }

    protected LetterEffectType effectType;

    public float scaleSize = 0.8f;

    /// <summary>
    /// Overwrites any inspector value with this object's own RectTransform. system and systemSphere
    /// must already be assigned, because ClearDisappearAnimation uses them here.
    /// </summary>
    private void Awake() {
        myRectTransform = GetComponent<RectTransform>();
        ShowEffect(LetterEffectType.None);
        ClearDisappearAnimation();
    }

    public void SetActive(bool isActive) {
        gameObject.SetActive(isActive);
    }

    public void SetLetter(string value, LetterEffectType effectType = LetterEffectType.None, 
        string hiddenChar = null, bool isHideChar = false) {
        letter = value;
        this.hiddenChar = hiddenChar;
        // The hidden form is used only when isHideChar is true and the StringUtil comparison of
        // the letter with hiddenChar matches. ShowHiddenChar later redraws the letter without the
        // flag.
        if (isHideChar && StringUtil.IsEqualToIgnoreCase(letter, this.hiddenChar)) {
            alphabet.SetLetter(letter, true);
        } else {
            alphabet.SetLetter(letter);
        }
        
        SetActive(true);
        ClearDisappearAnimation();
        ShowEffect(effectType);
    }

    public void SetIndex(int index) {
        Index = index;
    }

    /// <summary>
    /// Only records the effect type; nothing else reads it in this class.
    /// </summary>
    public void ShowEffect(LetterEffectType effectType) {
        this.effectType = effectType;
    }

    public void Explode() {
        // Turns the flip animator off so a plain explosion plays no flip.
        if (flipAnim.enabled) {
            flipAnim.enabled = false;
        }

        ShowEffect(LetterEffectType.None);
        system.gameObject.SetActive(true);
        system.Play();
        systemSphere.gameObject.SetActive(true);
        systemSphere.Play();
    }

    public void ExplodeShowHiddenChar(bool showAnimation) {
        ShowEffect(LetterEffectType.None);
        if (showAnimation) {
            system.gameObject.SetActive(true);
            system.Play();
            systemSphere.gameObject.SetActive(true);
            systemSphere.Play();
            flipAnim.enabled = true;
            // Invoke looks the method up by name string, so renaming ShowHiddenChar breaks this.
            // The 0.6 s delay lets the particles and flip play before the letter is redrawn.
            this.Invoke("ShowHiddenChar", 0.6f);
        } else {
            ShowHiddenChar();
        }
    }

    private void ShowHiddenChar() {
        alphabet.SetLetter(letter);
    }

    public void Recycle() {        
        ClearDisappearAnimation();
    }

    private void ClearDisappearAnimation() {
        system.gameObject.SetActive(false);
        system.Clear();
        systemSphere.gameObject.SetActive(false);
        systemSphere.Clear();
    }
}
