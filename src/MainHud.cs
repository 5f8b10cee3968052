using UnityEngine;

/// <summary>
/// Hint side of the classic level screen: paces the hint button's light and flies the hint particle
/// from the button to the cells that a hint or a revealed answer opens.
/// </summary>
public class MainHud : MonoBehaviour
{
    public static MainHud instance;

    public HintLight hintLight;
    public GameObject hintParticle;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Each listener added here is removed in Deinitialize with the same type and name.
    /// </summary>
    public void Initialize()
    {
        Reg.EventDispatcher.AddEventListener<AppEvent<float>>("hintLightSet", OnHintLightSet);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintLightReset", OnHintLightReset);
        Reg.EventDispatcher.AddEventListener<AppEvent<GameObject>>("playHintAnim", OnPlayHintAnim);
        Reg.EventDispatcher.AddEventListener<AppEvent<GameObject>>("showAnswer", OnShowAnswer);
    }

    public void Deinitialize()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("hintLightSet", OnHintLightSet);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintLightReset", OnHintLightReset);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<GameObject>>("playHintAnim", OnPlayHintAnim);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<GameObject>>("showAnswer", OnShowAnswer);
    }

    /// <summary>
    /// The value is the seconds between two light pulses; HintLight raises anything under 2 s to 2 s.
    /// </summary>
    private void OnHintLightSet(AppEvent<float> evt)
    {
        if (null != hintLight)
            hintLight.SetCurrentTime(evt.data);
    }

    private void OnHintLightReset(AppEvent evt)
    {
        if (null != hintLight)
            hintLight.ResetCurrentTime();
    }

    private void OnPlayHintAnim(AppEvent<GameObject> evt)
    {
        LetterCell cell = evt.data != null ? evt.data.GetComponent<LetterCell>() : null;
        if (null != cell)
            cell.ShowHintAnim(hintParticle);
    }

    private void OnShowAnswer(AppEvent<GameObject> evt)
    {
        LetterCell cell = evt.data != null ? evt.data.GetComponent<LetterCell>() : null;
        if (null != cell)
            cell.ShowAnimate(hintParticle);
    }
}
