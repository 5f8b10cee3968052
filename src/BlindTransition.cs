/*
 * Builds a rotated set of vertical image strips that fill a container and flips them edge-on or
 * flat in a staggered wave to cover and uncover the screen. Initialize must run before OnEnter or
 * OnExit, because both iterate cellList. OnEnter and OnExit each replace the inherited tweener
 * with a new sequence and hand completion to the base class callbacks. Exit flips the strips back
 * in reverse order and then deactivates and notifies OnExitCallback.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class BlindTransition : TransitionBase
{
    public RectTransform container;
    public float rotation;

    public Image cellPrefab;
    public float cellSize = 200f;

    protected Image[] cellList;

    public override void Initialize ()
    {
        base.Initialize();

        if (null == container)
        {
            container = GetComponent<RectTransform>();
        }
        var size = container.rect.size;
        float sizeMagnitude = size.magnitude;
        // Strips are sized from the rect's diagonal, so the rotated container still covers the
        // rect; for 1080x1920 the diagonal is about 2203, and with cellSize 200 that gives 12
        // strips.
        int countOfCell = Mathf.CeilToInt(sizeMagnitude/cellSize);
        float totalSize = countOfCell*cellSize;
        // Centres the row on the container: 12 strips span 2400, so strip i sits at -1200 + (i +
        // 0.5) * 200, from -1100 to 1100.
        float sizeToBeginCreate = -totalSize*0.5f;
        cellList = new Image[countOfCell];
        for (int i = 0; i < countOfCell; i++)
        {
            Image image = Instantiate(cellPrefab);
            image.rectTransform.SetParent(container,false);
            image.rectTransform.sizeDelta = new Vector2(cellSize, sizeMagnitude);
            image.rectTransform.anchoredPosition =
                new Vector2(sizeToBeginCreate + (i + 0.5f)*cellSize, 0);
            cellList[i] = image;
        }
        container.localEulerAngles = Vector3.forward * rotation;
    }
    public override void OnEnter()
    {

        KillTween();
        SetActive(true);
        SoundHelper.PlaySoundEffect("TransitionIn");
        tweener = DOTween.Sequence();
        for (int i = 0, countOfCell = cellList.Length; i < countOfCell; i++)
        {
            // Each strip starts turned 90 degrees about Y, which makes it edge-on and invisible,
            // and then rotates flat; insertions 0.02s apart give the wave, so 12 strips finish
            // after about 0.72s.
            cellList[i].rectTransform.localEulerAngles = Vector3.up * 90;
            tweener.Insert(i * 0.02f,
                cellList[i].rectTransform.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.FastBeyond360));
        }
        tweener.OnComplete(OnEnterComplete);
        
    }

    public override void OnExit()
    {
        KillTween();
        SoundHelper.PlaySoundEffect("TransitionOut");
        tweener = DOTween.Sequence();
        int countOfCell = cellList.Length;
        // j walks the strips from last to first while i drives the stagger, so the exit wave runs
        // opposite to the enter wave.
        for (int i = 0, j = countOfCell - 1; j >= 0; j--, i++)
        {
            cellList[j].rectTransform.localEulerAngles = Vector3.zero;
            tweener.Insert(i * 0.02f,
                cellList[j].rectTransform.DOLocalRotate(Vector3.up * 90, 0.5f, RotateMode.FastBeyond360));
        }
        tweener.OnComplete(OnExitComplete);
    }

    protected override void OnExitComplete()
    {
        SetActive(false);
        if (null != OnExitCallback)
        {
            OnExitCallback(this);
        }
    }
}
