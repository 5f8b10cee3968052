using UnityEngine;

/// <summary>
/// The word screen's pools of letter cells (the answer grid) and letter boxes (the pan). A recycled
/// item waits hidden under this object; the caller parents what it gets.
/// </summary>
public class MonoUtil : MonoBehaviour, IObjectBuilder<LetterCell>, IObjectBuilder<LetterBox>
{
    public static MonoUtil instance;

    public LetterCell cellPrefab;
    public LetterBox boxPrefab;

    private ObjectPooler<LetterCell> cells;
    private ObjectPooler<LetterBox> boxes;

    public ObjectPooler<LetterCell> cellPooler
    {
        get { return cells ?? (cells = new ObjectPooler<LetterCell>(this)); }
    }

    public ObjectPooler<LetterBox> boxPooler
    {
        get { return boxes ?? (boxes = new ObjectPooler<LetterBox>(this)); }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Drops both pools when the screen goes; the next use starts new ones.
    /// </summary>
    public void Deinitialize()
    {
        if (null != cells)
        {
            cells.Dispose();
            cells = null;
        }
        if (null != boxes)
        {
            boxes.Dispose();
            boxes = null;
        }
    }

    LetterCell IObjectBuilder<LetterCell>.BuildItem()
    {
        return Instantiate(cellPrefab);
    }

    void IObjectBuilder<LetterCell>.ResetItem(LetterCell item)
    {
        item.gameObject.SetActive(true);
    }

    void IObjectBuilder<LetterCell>.RecycleItem(LetterCell item)
    {
        item.Recycle();
        Park(item.transform);
    }

    LetterBox IObjectBuilder<LetterBox>.BuildItem()
    {
        return Instantiate(boxPrefab);
    }

    void IObjectBuilder<LetterBox>.ResetItem(LetterBox item)
    {
        item.gameObject.SetActive(true);
    }

    void IObjectBuilder<LetterBox>.RecycleItem(LetterBox item)
    {
        Park(item.transform);
    }

    void Park(Transform item)
    {
        item.gameObject.SetActive(false);
        item.SetParent(transform, false);
    }
}
