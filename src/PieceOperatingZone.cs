/*
 * Runs one round of a drag-and-drop puzzle. UpdateLevel shows the target word, spawns a PieceImage
 * for each piece and fills the list of answers still open. A pointer-down on a Block-tagged piece
 * starts a drag, Update moves it with the pointer, and pointer-up either drops it on a
 * Finish-tagged grid or sends it back. A drop whose image matches an open answer snaps to that
 * answer and removes it. The round ends through dispatched events and a one-second timer when no
 * answers remain, or on the first wrong drop, and isReady then blocks input until the next
 * UpdateLevel.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PieceOperatingZone : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private PieceImage pieceImagePrefab;

    [SerializeField]
    private Text targetText;

    [SerializeField]
    private Sprite[] pieceSprites;

    /// <summary>
    /// The piece being dragged, or null; while it is non-null, a second pointer-down cannot start
    /// another drag.
    /// </summary>
    PieceImage draggingImage;
    /// <summary>
    /// Offset from the pointer's world position to the piece, so the piece keeps its grab point
    /// instead of jumping to the pointer.
    /// </summary>
    Vector3 dragOffset;
    /// <summary>
    /// World position at the start of the drag, used to tween the piece back after a miss.
    /// </summary>
    Vector3 dragOrigin;

    LenovoLevelConfig levelInfo;
    /// <summary>
    /// Copy of the level's answers; each matched answer is removed, and an empty list means the
    /// round is won.
    /// </summary>
    List<PieceImageData> validAnswers;
    List<PieceImage> pieceImages;
    /// <summary>
    /// Answer matching the dragged piece, found at pointer-down; when it is null, DragMove shows no
    /// preview.
    /// </summary>
    PieceImageData currentAnswerImg;
    bool isReady = false;

    public void UpdateLevel( LenovoLevelConfig levelConfig )
    {
        levelInfo = levelConfig;
        validAnswers = new List<PieceImageData>( levelInfo.answers );
        targetText.text = levelInfo.word;
        GeneratePieceImages();
        // Turns input back on after a finished round has turned it off.
        isReady = true;
    }

    /// <summary>
    /// Old pieces slide 1080 units left over 0.2 s and are destroyed when their tween completes,
    /// while the list is cleared at once so that it tracks only new pieces. Each new piece is
    /// placed at its data position, shifted 1080 units right, then tweened back, so it slides in.
    /// </summary>
    void GeneratePieceImages()
    {
        if ( pieceImages == null )
        {
            pieceImages = new List<PieceImage>();
        }
        else
        {
            foreach ( var pieceImage in pieceImages )
            {
                var Image = pieceImage.Image;
                var rectTransform = Image.rectTransform;
                rectTransform.DOAnchorPosX( rectTransform.anchoredPosition.x - 1080, .2f ).OnComplete(()=> {
                    Destroy( pieceImage.gameObject );
                });
            }

            pieceImages.Clear();
        }

        foreach ( var pieceData in levelInfo.pieces )
        {
            var pieceImage = Instantiate( pieceImagePrefab, transform );
            // This must come before PieceData, whose setter loads the sprite straight away.
            pieceImage.ImageSpriteProvider = this.GetImageSprite;
            pieceImage.PieceData = pieceData;

            pieceImages.Add( pieceImage );
            
            var Image = pieceImage.Image;
            var rectTransform = Image.rectTransform;
            rectTransform.anchoredPosition = new Vector2( rectTransform.anchoredPosition.x + 1080, rectTransform.anchoredPosition.y );
            rectTransform.DOAnchorPosX( rectTransform.anchoredPosition.x - 1080, .2f );
        }
    }

    /// <summary>
    /// Returns null when no sprites are assigned, which makes PieceImage fall back to loading by
    /// image name.
    /// </summary>
    Sprite GetImageSprite( string name )
    {
        if ( pieceSprites != null )
        {
            return pieceSprites.Find( ( x ) => {
                return x.name == name;
            } );
        }
        return null;
    }

    void Update()
    {
        if ( draggingImage != null && isReady == true )
        {
            DragMove();
        }
    }

    /// <summary>
    /// Keeps the piece at the pointer plus the grab offset every frame. While a matching piece is
    /// inside the world box x in (-3, 3), y in [-1.5, 10), it tweens toward the answer's rotation
    /// and scale as a preview, using scale 1 when the answer's scale is 0.1 or less.
    /// </summary>
    void DragMove()
    {
        var pos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        pos.z = 0;
        draggingImage.transform.position = pos + dragOffset;
        if ( currentAnswerImg != null )
        {
            if ( draggingImage.transform.position.x > -3 )
            {
                if ( draggingImage.transform.position.x < 3 )
                {
                    if ( draggingImage.transform.position.y >= -1.5f )
                    {
                        if ( draggingImage.transform.position.y < 10 )
                        {
                            draggingImage.Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, currentAnswerImg.rotation ), .25f );
                            draggingImage.Image.rectTransform.DOScale( currentAnswerImg.scale > 0.1f ? currentAnswerImg.scale : 1,.25f );
                        }
                    }
                }
            }
        }
    }


    public void OnPointerDown( PointerEventData eventData )
    {
        if ( draggingImage != null || isReady == false ) return;
        Reg.EventDispatcher.DispatchEvent( "lenovopointdown" );
        if ( eventData.pointerCurrentRaycast.gameObject.CompareTag( "Block" ) )
        {
            draggingImage = eventData.pointerCurrentRaycast.gameObject.GetComponent<PieceImage>();
            // Raycasts are turned off on the dragged piece so that at pointer-up the raycast hits
            // what lies under it, such as a Finish grid.
            draggingImage.Image.raycastTarget = false;
            dragOrigin = draggingImage.transform.position;

            var mousePosWorld = Camera.main.ScreenToWorldPoint( Input.mousePosition );
            mousePosWorld.z = 0;
            dragOffset = draggingImage.gameObject.transform.position - mousePosWorld;
            // The answer is looked up here only for the drag preview; pointer-up looks it up
            // again.
            var img = CheckAnswer( draggingImage.PieceData );
            currentAnswerImg = img;
        }
    }

    public void OnPointerUp( PointerEventData eventData )
    {
        if ( draggingImage == null || isReady == false ) return;
        if ( eventData.pointerCurrentRaycast.gameObject != null )
        {
            if ( eventData.pointerCurrentRaycast.gameObject.CompareTag( "Finish" ) )
            {
                var answerGrid = eventData.pointerCurrentRaycast.gameObject;
                var answerImage = CheckAnswer( draggingImage.PieceData );
                if ( answerImage != null )
                {
                    // Reparenting to the grid makes the answer's x and y act as anchored positions
                    // inside it.
                    draggingImage.transform.parent = answerGrid.transform;
                    draggingImage.Image.rectTransform.DOAnchorPos( new Vector2( answerImage.x, answerImage.y), 0.25f );
                    // Pieces matching the first or last answer move to the start or end of the
                    // grid's children, which sets their draw order.
                    if ( levelInfo.answers.First() == answerImage )
                    {
                        draggingImage.transform.SetAsFirstSibling();
                    }
                    else if ( levelInfo.answers.Last() == answerImage )
                    {
                        draggingImage.transform.SetAsLastSibling();
                    }
                    // Find returns the first match, so after removal a second piece with the same
                    // image name matches the next open answer with that name, or none.
                    validAnswers.Remove( answerImage );
                    // With answers A and B, dropping A leaves [B] and dropping B empties the list:
                    // the win is announced now, the finish one second later, and input is blocked.
                    if ( validAnswers.Count == 0 )
                    {
                        Reg.EventDispatcher.DispatchEventWith( "roundWillFinish", true );
                        Timer.Schedule( 1, ()=> {
                            Reg.EventDispatcher.DispatchEventWith( "roundFinished", true );
                        }, this );
                        isReady = false;
                    }
                    // Sent for every correct drop, including the last one.
                    Reg.EventDispatcher.DispatchEventWith( "lenovopieceres", true );
                }
                else
                {
                    // A wrong drop still lands, centred in the grid, and ends the round as lost.
                    draggingImage.transform.parent = answerGrid.transform;
                    draggingImage.Image.rectTransform.DOAnchorPos( Vector2.zero, 0.25f );
                    Reg.EventDispatcher.DispatchEventWith( "roundWillFinish", false );
                    Timer.Schedule( 1, () => {
                        Reg.EventDispatcher.DispatchEventWith( "roundFinished", false );
                    }, this );
                    isReady = false;
                }
                // Dropped pieces stay non-interactive, so they cannot be dragged out again.
                draggingImage.Image.raycastTarget = false;
            }
            else
            {
                // The piece missed the grid, so it tweens back to where the drag began and becomes
                // clickable again. Its rotation and scale return to its own data values, which
                // undoes any preview; values within 0.1 of zero reset to 0 and 1.
                draggingImage.transform.DOMove( dragOrigin, 0.1f );
                draggingImage.Image.raycastTarget = true;

                if ( draggingImage.PieceData.rotation > 0.1f || draggingImage.PieceData.rotation < -0.1f )
                {
                    draggingImage.Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, draggingImage.PieceData.rotation ), .25f );
                }
                else
                {
                    draggingImage.Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, 0 ), .25f );
                }

                if ( draggingImage.PieceData.scale > 0.1f || draggingImage.PieceData.scale < -0.1f )
                {
                    draggingImage.Image.rectTransform.DOScale( draggingImage.PieceData.scale, .25f );
                }
                else
                {
                    draggingImage.Image.rectTransform.DOScale( 1, .25f );
                }
            }
        }
        else
        {
            // Same return as above, for a release over nothing raycastable.
            draggingImage.transform.DOMove( dragOrigin, 0.1f );
            draggingImage.Image.raycastTarget = true;


            if ( draggingImage.PieceData.rotation > 0.1f || draggingImage.PieceData.rotation < -0.1f )
            {
                draggingImage.Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, draggingImage.PieceData.rotation ), .25f );
            }
            else
            {
                draggingImage.Image.rectTransform.DOLocalRotate( new Vector3( 0, 0, 0 ), .25f );
            }

            if ( draggingImage.PieceData.scale > 0.1f || draggingImage.PieceData.scale < -0.1f )
            {
                draggingImage.Image.rectTransform.DOScale( draggingImage.PieceData.scale, .25f );
            }
            else
            {
                draggingImage.Image.rectTransform.DOScale( 1, .25f );
            }
        }
        // Clearing the drag state stops Update moving the piece and lets the next pointer-down
        // start a new drag.
        draggingImage = null;
        currentAnswerImg = null;
        dragOrigin = Vector3.zero;
        dragOffset = Vector3.zero;
    }

    /// <summary>
    /// Matches by image name only, returning the first open answer with that name.
    /// </summary>
    PieceImageData CheckAnswer( PieceImageData pieceData )
    {
        return validAnswers.Find( x => x.image == pieceData.image );
    }
}
