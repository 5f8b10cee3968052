/*
 * Displays one letter slot of a word and moves it through display states: empty, hidden (faint),
 * answer, placeholder or hint. SetInfo picks the starting state from the letter's bonus flags and
 * from the hidden character, and SetShowType applies each state's visuals. Progress is saved and
 * restored as JSON holding only the state. The reveal paths use DOTween sequences kept in one
 * field, so starting a new one kills the last. The hint reveals dispatch an event with this cell's
 * GameObject and set the state at once; ShowAnimate and ShowHintAnim then fly a copy of a particle
 * to the cell and reveal the letter partway through the sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class LetterCell : MonoBehaviour, ILetterCell
{
    [Serializable]
    public class ProgressInfo
    {
        public ShowType type;
    }

    public RectTransform myRectTransform;
    public CanvasGroup canvasGroup;
    public Image backgroundImage;
    public Image frameImage;

    public Alphabet alphabet;
    public Image starImage;
    public ParticleSystem system;
    public ParticleSystem systemSphere;

    public Sprite[] backgroundSprites;

    LetterInfo letterInfo;
    string hiddenChar;
    bool isHideChar;
    ShowType showType = ShowType.None;
    Sequence tweener;
    GameObject part;
    bool isAnimating;
    bool isLastCell = false;

    /// <summary>
    /// The getter reads showType, but the setter only changes visuals: sprite 0 with the frame on
    /// when true, sprite 1 with the frame off when false. Setting IsShown never changes showType.
    /// </summary>
    public bool IsShown
    {
        get => showType != ShowType.None;

        private set
        {
            backgroundImage.sprite = value ? backgroundSprites[0] : backgroundSprites[1];
            frameImage.enabled = value;
        }
    }

    void Awake()
    {
        if (null == myRectTransform)
            myRectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// The state is chosen in this order: a letter bonus gives Placeholder, then a case-insensitive
    /// match with hiddenChar while hiding is on gives Hidden, and anything else gives None.
    /// </summary>
    public void SetInfo(LetterInfo info, string hiddenChar = null, bool isHideChar = false)
    {
        this.letterInfo = info;
        this.hiddenChar = hiddenChar;
        this.isHideChar = isHideChar;
        this.isAnimating = false;

        if ((this.letterInfo.bonusType & BonusType.Letter) == BonusType.Letter)
            SetShowType(ShowType.Placeholder);
        else
        {
            if (isHideChar && StringUtil.IsEqualToIgnoreCase(this.letterInfo.letter, this.hiddenChar))
                SetShowType(ShowType.Hidden);
            else
                SetShowType(ShowType.None);
        }
    }

    void SetShowType(ShowType type)
    {
        showType = type;
        // Hidden is only allowed while isHideChar is set; otherwise it falls back to None.
        if (!isHideChar && showType == ShowType.Hidden)
            showType = ShowType.None;
        system.gameObject.SetActive(false);
        systemSphere.gameObject.SetActive(false);

        switch (showType)
        {
            case ShowType.None:
                {
                    IsShown = false;
                    canvasGroup.alpha = 1;
                    system.Clear();
                    systemSphere.Clear();
                    if ((letterInfo.bonusType & BonusType.Letter) == BonusType.Star)
                        starImage.gameObject.SetActive(true);
                    else
                        starImage.gameObject.SetActive(false);
                    myRectTransform.localScale = Vector3.one;
                    SetLetter(null);
                    break;
                }
            case ShowType.Hidden:
                {
                    IsShown = true;
                    canvasGroup.alpha = 0.4f;
                    system.Clear();
                    systemSphere.Clear();
                    starImage.gameObject.SetActive(false);
                    myRectTransform.localScale = Vector3.one;
                    SetLetter(letterInfo.letter, true);
                    break;
                }
            case ShowType.Answer:
                {
                    IsShown = true;
                    canvasGroup.alpha = 1;
                    system.Clear();
                    systemSphere.Clear();
                    starImage.gameObject.SetActive(false);
                    myRectTransform.localScale = Vector3.one;
                    SetLetter(letterInfo.letter);
                    break;
                }
            case ShowType.Placeholder:
            case ShowType.Hint:

                {
                    IsShown = true;
                    canvasGroup.alpha = 1;
                    system.Clear();
                    systemSphere.Clear();
                    starImage.gameObject.SetActive(false);
                    myRectTransform.localScale = Vector3.one;
                    SetLetter(letterInfo.letter);
                    break;
                }
            default: break;
        }
    }

    /// <summary>
    /// The out value is the stored type, so it can read Hidden even when SetShowType has shown the
    /// cell as None because hiding is off.
    /// </summary>
    public void TrySetProgress(string value, out ShowType showType)
    {
        var info = JsonUtility.FromJson<ProgressInfo>(value);
        SetShowType(info.type);
        showType = info.type;
    }

    public string GetProgress()
    {
        return JsonUtility.ToJson(new ProgressInfo { type = showType });
    }

    public void Show()
    {
        KillTween();
        SetShowType(ShowType.Answer);
    }

    /// <summary>
    /// Marks the cell as answered and swaps the background without setting the letter, the alpha or
    /// the particles.
    /// </summary>
    public void SetShowAnswer()
    {
        showType = ShowType.Answer;
        IsShown = true;
    }

    /// <summary>
    /// Pops the letter in from scale zero to 1.2 over 0.35s, then settles at 1 over 0.2s, with the
    /// particles starting at 0.3s. isAnimating blocks new calls until the 0.55s sequence completes.
    /// </summary>
    public void Animate()
    {
        if (isAnimating)
            return;
        isAnimating = true;

        KillTween();

        canvasGroup.alpha = 1;
        starImage.gameObject.SetActive(false);
        system.Clear();
        systemSphere.Clear();
        myRectTransform.localScale = Vector3.zero;
        SetLetter(letterInfo.letter);

        tweener = DOTween.Sequence();
        tweener.Append(myRectTransform.DOScale(Vector3.one * 1.2f, 0.35f));
        tweener.Append(myRectTransform.DOScale(Vector3.one, 0.2f));
        tweener.InsertCallback(0.3f, ShowParticles);
        tweener.OnComplete(() =>
        {
            isAnimating = false;
        });
    }

    /// <summary>
    /// Sets the state to Answer at once and announces the cell through the "showAnswer" event.
    /// isLastCell is later read by ShowAnimate to decide whether the flying particle copy is
    /// visible.
    /// </summary>
    public void ShowHintAnimate(bool isLast = false)
    {
        if (isAnimating)
            return;
        isAnimating = true;

        KillTween();

        showType = ShowType.Answer;
        system.Clear();
        systemSphere.Clear();
        isLastCell = isLast;
        Reg.EventDispatcher.DispatchEventWith<GameObject>("showAnswer", this.gameObject);
    }

    public ShowType GetShowType()
    {
        return showType;
    }

    public void ShowAnimate(GameObject hintParticle)
    {
        // The copy is created under hintParticle so its local zero puts it on the source, and it
        // is then moved up to that parent so it does not follow the source's transform.
        part = Instantiate(hintParticle, hintParticle.transform);
        part.transform.localPosition = Vector3.zero;
        part.transform.SetParent(hintParticle.transform.parent);
        part.SetActive(isLastCell);

        Vector3[] pathArray30 = GetMovePath.GetDiamondMovePath(part.transform.position, transform.position, ParticleMoveType.Circle).ToArray();
        tweener = DOTween.Sequence();
        tweener.Append(part.transform.DOPath(pathArray30, 1, PathType.Linear, PathMode.Full3D, 10, default(Color)));
        tweener.Append(myRectTransform.DOScale(Vector3.one * 1.2f, 0.35f));
        tweener.Append(myRectTransform.DOScale(Vector3.one, 0.2f));
        tweener.InsertCallback(1.3f, ShowParticles);
        // At 1s the particle has arrived. The letter appears at scale zero just as the scale steps
        // begin, so it pops in from nothing.
        tweener.InsertCallback(1, () =>
        {
            IsShown = true;
            canvasGroup.alpha = 1;
            starImage.gameObject.SetActive(false);
            myRectTransform.localScale = Vector3.zero;
            SetLetter(letterInfo.letter);
            Destroy(part);
        });
        tweener.OnComplete(() =>
        {
            isAnimating = false;
        });
        // The sequence runs at five times speed until the callback at 0.5s on its timeline resets
        // the speed. That part takes 0.1s of real time, so the 1.55s timeline finishes in about
        // 1.15s.
        tweener.timeScale = 5;
        tweener.InsertCallback(0.5f, () =>
        {
            tweener.timeScale = 1;
        });
    }

    void ShowParticles()
    {
        system.gameObject.SetActive(true);
        system.Play();
        systemSphere.gameObject.SetActive(true);
        systemSphere.Play();
    }

    public void ShowHint()
    {
        KillTween();

        showType = ShowType.Hint;
        Reg.EventDispatcher.DispatchEventWith<GameObject>("playHintAnim", this.gameObject);
    }

    /// <summary>
    /// Unlike ShowAnimate, this sets no isAnimating guard or completion handler, and the particle
    /// copy is always visible. After the path, the fade and the scale run together for 0.3s.
    /// </summary>
    public void ShowHintAnim(GameObject hintParticle)
    {
        part = Instantiate(hintParticle, hintParticle.transform);
        part.transform.localPosition = Vector3.zero;
        part.transform.SetParent(hintParticle.transform.parent);

        Vector3[] pathArray30 = GetMovePath.GetDiamondMovePath(part.transform.position, transform.position, ParticleMoveType.Circle).ToArray();
        part.SetActive(true);
        tweener = DOTween.Sequence();
        tweener.Append(part.transform.DOPath(pathArray30, 1, PathType.Linear, PathMode.Full3D, 10, default(Color)));
        tweener.Append(canvasGroup.DOFade(1, 0.3f));
        tweener.Join(myRectTransform.DOScale(Vector3.one, 0.3f));
        tweener.InsertCallback(1, () =>
        {
            IsShown = true;
            starImage.gameObject.SetActive(false);
            SetLetter(letterInfo.letter);
            myRectTransform.localScale = Vector3.zero;
            Destroy(part);
        });
        tweener.timeScale = 5;
        tweener.InsertCallback(0.5f, () =>
        {
            tweener.timeScale = 1;
        });
    }

    void SetLetter(string letter, bool isHidden = false)
    {
        alphabet.SetLetter(letter, isHidden);
    }

    /// <summary>
    /// The particle copy is destroyed only when a sequence existed, so an in-flight copy is removed
    /// together with its tween.
    /// </summary>
    void KillTween()
    {
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
            if (part != null)
                Destroy(part);
        }
    }

    /// <summary>
    /// Stops any running sequence and clears the guard so a reused cell can animate again.
    /// </summary>
    public void Recycle()
    {
        KillTween();
        isAnimating = false;
    }
}
