/*
 * Each frame rotates the chosen transform by its forward vector times speed and frame time, and
 * uses this object's own transform when none is assigned.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public Transform myTransform;
    public float speed = -75.0f;

    void Awake()
    {
        if(null==myTransform)
        {
            myTransform=this.transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        myTransform.Rotate(myTransform.forward*(Time.deltaTime*speed));
    }
}
