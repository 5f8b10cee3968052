/*
 * A component that requires a VerticalLayoutGroup and holds references to its own RectTransform
 * and that layout group.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Debug = UnityEngine.Debug;

[RequireComponent( typeof( VerticalLayoutGroup ) ) ]
public class InnerFrame : MonoBehaviour 
{        
    public RectTransform myTransform;
    
    [SerializeField]
    protected VerticalLayoutGroup layoutGroup;

    
}
