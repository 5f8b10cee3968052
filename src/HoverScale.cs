/*
 * Scales the object to 1.1 on pointer enter and back to 1 on exit, each over 0.1s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class HoverScale : MonoBehaviour , IPointerEnterHandler , IPointerExitHandler 
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        gameObject.transform.DOScale(1.1f, 0.1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        gameObject.transform.DOScale(1, 0.1f);
    }
}
