using UnityEngine;

/// <summary>
/// Base of the behaviours that switch a play mode entry between normal and locked; sits on the
/// entry's object, which it drives through targetItem.
/// </summary>
public class PlayModeActivator : MonoBehaviour
{
    [SerializeField]
    protected PlayModeItem targetItem;

    protected virtual void Start()
    {
        if (null == targetItem)
        {
            targetItem = GetComponent<PlayModeItem>();
        }
    }

    protected virtual void LateUpdate()
    {
    }
}
