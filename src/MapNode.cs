/*
 * Holds references to light and dot images plus dot sprites, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNode : MonoBehaviour {

    public Image lightImage;


    public Image dotImage;
    public Sprite[] dotSprites;
    
}
