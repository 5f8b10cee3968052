/*
 * Enlarges the object by 10% over 0.1 s while pressed, and eases it back to the scale recorded in
 * Awake on release or when the pointer leaves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScaleOnPressedEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerExitHandler
{
    private Vector3 scale;

    private void Awake()
    {
        // Captured once, so repeated presses tween toward fixed targets instead of compounding
        // from a scale that is mid-tween.
        scale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while Time.timeScale
        // is 0.
        transform.DOScale(scale * 1.1f, 0.1f).SetUpdate(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(scale, 0.1f).SetUpdate(true);;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.DOScale(scale, 0.1f).SetUpdate(true);;
    }


    /// <summary>
    /// Returns true only when a GameObject named NextChapterButton exists and has a Button that is
    /// not interactable.
    /// </summary>
    private bool OnHandleNextChapterButtonClicked()
    {
        var button = GetNextChapterButton();
        var disable = button != null && !button.interactable;
        return disable;
    }
    
    private Button GetNextChapterButton()
    {
        var obj = GameObject.Find("NextChapterButton");
        if(obj!=null)
            return obj.GetComponent<Button>();
        return null;
    }
}
