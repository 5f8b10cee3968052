/*
 * Defines grid cells for ScrollGridView, which calls SetElementData and then UpdatePosition on
 * each one. The generic subclass casts the data to T: null passes, and any other type throws
 * InvalidCastException.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IScrollGridViewElementData
{
    
}
public abstract class ScrollGridViewElement : MonoPoolObject
{
    public abstract void SetElementData(IScrollGridViewElementData value, int index);

    public virtual void UpdatePosition(Vector2 position)
    {
        myRectTransform.anchoredPosition = position;
    }
}

public class ScrollGridViewElement<T> : ScrollGridViewElement where T : class, IScrollGridViewElementData
{
    protected T elementData;

    public override void SetElementData(IScrollGridViewElementData value, int index)
    {
        elementData = (T)value;
    }
}
