/*
 * Turns a PieceImageData record into a placed UI image. Setting PieceData at once picks the
 * sprite, then positions, sizes, rotates and scales the Image. The sprite comes from
 * ImageSpriteProvider when that is set and gives a non-null result, and otherwise from the Pieces
 * resource folder, so the provider must be assigned before PieceData.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class PieceImage : MonoBehaviour
{
    PieceImageData pieceData;

    public Image Image { get; private set; }

    public ImageSpriteProvider ImageSpriteProvider { get; set; }

    public PieceImageData PieceData
    {
        get
        {
            return pieceData;
        }
        set
        {
            pieceData = value;
            AdjustContent();
        }
    }
    
    void Awake()
    {
        Image = GetComponent<Image>();
    }

    private void AdjustContent()
    {
        Sprite sprite = null;
        if ( this.ImageSpriteProvider != null )
        {
            sprite = this.ImageSpriteProvider( pieceData.image );
        }

        if ( sprite == null )
        {
            sprite = Resources.Load<Sprite>( string.Format( "{0}/{1}", "Pieces", pieceData.image ) );
        }
        Image.sprite = sprite;
        Image.rectTransform.anchoredPosition = new Vector2( pieceData.x, pieceData.y );
        if ( pieceData.unDrag == 1 )
        {
            // A piece marked with unDrag 1 stops taking raycasts, so pointer presses pass through
            // it.
            Image.raycastTarget = false;
        }
        Image.SetNativeSize();
        // Rotations within one degree of zero and scales of 0.1 or below are skipped, which leaves
        // the prefab's own values; the zero-duration tweens apply the others at once.
        if ( PieceData.rotation > 1 || PieceData.rotation < -1 )
        {
            Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, PieceData.rotation ), 0 );
        }
        if ( PieceData.scale > 0.1f )
        {
            Image.rectTransform.DOScale( PieceData.scale, 0 );
        }
    }
}
