/*
 * Base component for pooled UI objects. MonoPooler calls OnInit once after instantiating, OnKill
 * when storing (hide and unparent) and OnRevive when handing out. SetParent needs the
 * RectTransform cached by OnInit.
 */
using UnityEngine;

public class MonoPoolObject : MonoBehaviour {
    
    public RectTransform myRectTransform;
    
    public virtual void OnInit()
    {
        this.myRectTransform = base.GetComponent<RectTransform>();
    }

    public void SetParent(RectTransform parent)
    {
        this.myRectTransform.SetParent(parent, false);
    }

    public virtual void OnRevive(bool autoActive)
    {
        if (autoActive)
            base.gameObject.SetActive(true);
    }

    public virtual void OnDispose() {
        myRectTransform = null;
    }

    public virtual void OnKill()
    {
        base.gameObject.SetActive(false);
        base.gameObject.transform.SetParent(null, false);
    }
}
