/*
 * Scrolls a grid that reuses a fixed set of pooled cells instead of one per item. Init caches the
 * ScrollRect and view size and subscribes to scroll changes. SetDataSource sizes the content
 * through the LayoutElement, returns old cells to the pool, takes enough cells for the visible
 * rows plus two, and jumps to the row of defaultIndex. ScrollToTarget runs on every scroll change:
 * it picks the first row to show, then gives each cell its data index and position. Init must run
 * before SetDataSource, and Dispose makes later scroll events do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class ScrollGridView : MonoBehaviour
{
    #region  Inspector Setting

    [SerializeField]
    protected Vector2   cellSize = new Vector2(30F, 10F);
    [SerializeField]
    protected Vector2   spacing = new Vector2(0F, 0F);
    [SerializeField]
    protected RectTransform   container;
    [SerializeField]
    public RectOffset   padding;
    [SerializeField]
    protected int       numberOfColumns = 3;
    [SerializeField]
    protected LayoutElement contentLayoutElement;

    [SerializeField]
    protected GameObject    elementPrefab;

    #endregion

    #region protected members

    protected RectTransform myRectTransform;
    protected ScrollRect scrollRect;
    protected MonoPooler<ScrollGridViewElement> pooler;
    protected List<ScrollGridViewElement> elements;

    protected List<IScrollGridViewElementData> dataSource;

    protected int maxCount;

    protected Vector2 viewSize;
    protected Vector2 contentSize;
    protected Vector2 offset;

    protected int numberOfRows = 1;
    protected int maxRows;

    protected bool isDisposed = false;
    #endregion

    public virtual void Init()
    {
        pooler = new MonoPooler<ScrollGridViewElement>(elementPrefab, 4, 4);
        elements = new List<ScrollGridViewElement>();

        myRectTransform = GetComponent<RectTransform>();
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(OnValueChanged);

        viewSize = myRectTransform.rect.size;         
        maxRows = Mathf.CeilToInt(viewSize.y / (cellSize.y + spacing.y)) + 2;
        
    }

    public virtual void Dispose()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
        pooler.Dispose();
        pooler = null;
        elementPrefab = null;
        isDisposed = true;
    }

    protected virtual void OnValueChanged(Vector2 value)
    {
        if(isDisposed)
        {
            return;
        }
        ScrollToTarget();
    }

    public void SetDataSource<T>(List<T> source, int maxCount, int defaultIndex=0) where T : IScrollGridViewElementData
    {
        SetDataSource(source.ConvertAll(x => (IScrollGridViewElementData)x), maxCount, defaultIndex);
    }
    public void SetDataSource(List<IScrollGridViewElementData> source, int maxCount, int defaultIndex=0)
    {
        dataSource = source;
        this.maxCount = maxCount;

        float totalItemWidth = cellSize.x + spacing.x;          
        float totalItemHeight = cellSize.y + spacing.y; 
      
        // Example: maxCount 10 with 3 columns gives ceil(3.33) = 4 rows.
        numberOfRows = Mathf.CeilToInt(maxCount / (float)numberOfColumns);
        
        // calculate content size
        float contentWidth = numberOfColumns * (cellSize.x + spacing.x) - spacing.x + padding.left + padding.right;
        contentLayoutElement.preferredWidth = contentWidth;

        // Each size is n*(cell+spacing) minus one trailing spacing, plus padding. Example: 4 rows
        // of height 10 with no spacing or padding gives 40.
        float contentHeight = numberOfRows * (cellSize.y + spacing.y) - spacing.y + padding.top + padding.bottom;
        contentLayoutElement.preferredHeight = contentHeight;

        // Centres the grid horizontally. A view 120 wide and content 90 wide gives an x offset of
        // 15.
        offset.Set((viewSize.x - contentWidth) * .5f, 0);
        contentSize.Set(contentWidth, contentHeight);

        // Old cells go back to the pool first, so calling SetDataSource again reuses them rather
        // than adding more.
        foreach(var element in elements)
        {
            pooler.AddObjectToPool(element);
        }
        elements.Clear();

        // The cell count uses cell height without spacing. Example: view 100, cell 10, 3 columns
        // gives (10+2)*3 = 36 cells.
        int totalElementCount = ((Mathf.CeilToInt(viewSize.y / cellSize.y) + 2) * numberOfColumns);
        for(int i = 0; i < totalElementCount; ++i)
        {
            var element = pooler.NextAvailableObject(true);
            element.SetParent(container);
            elements.Add(element);
        }
        // Example: defaultIndex 7 with 3 columns is row 2, so the content moves to y = 2 * row
        // height.
        scrollRect.content.anchoredPosition = new Vector2(0, Mathf.FloorToInt(defaultIndex / numberOfColumns) * totalItemHeight);
        ScrollToTarget();

    }

    protected void ScrollToTarget()
    {
        
        Vector2 paddingOrigin = new Vector2(padding.left, padding.top);
        Vector2 containerOffset = scrollRect.content.anchoredPosition - paddingOrigin;    
        float totalItemWidth = cellSize.x + spacing.x;
        float totalItemHeight = cellSize.y + spacing.y;             
        float cellOffsetX = cellSize.x * 0.5F;
        float cellOffsetY = cellSize.y * 0.5F;

        int index = 0;
        // Near the bottom it pins the first row so the elements end at the last row.
        if(containerOffset.y + viewSize.y >= numberOfRows * totalItemHeight)
        {
            // Example: 40 rows and 36 cells in 3 columns gives 12 cell rows, so the first shown
            // row is 28.
            index = Mathf.Max(0, numberOfRows - elements.Count / numberOfColumns);
        }
        else if(containerOffset.y <= totalItemHeight)
        {
            index = 0;
        }
        else
        {
            // Mid-list, the first shown row is the number of whole rows scrolled past the padding.
            index = Mathf.Max(0, Mathf.FloorToInt(containerOffset.y / totalItemHeight));
        }

        int currentRow = index;
        int currentDataIndex = currentRow * numberOfColumns;
        for(int i = 0;i < elements.Count; ++i)
        {
            // dataSource can hold fewer items than maxCount. Indexes between the two get null data
            // with their real index, and indexes at or past maxCount get null with -1.
            if(currentDataIndex < dataSource.Count && currentDataIndex >= 0)
            {
                elements[i].SetElementData(dataSource[currentDataIndex], currentDataIndex);
            }
            else
            {
                if(currentDataIndex < maxCount)
                {//real data
                    elements[i].SetElementData(null, currentDataIndex);
                }
                else
                {//dummy data
                    elements[i].SetElementData(null, -1);
                }
            }
            // Column is i % numberOfColumns and row is currentDataIndex / numberOfColumns. y grows
            // downward as negative values, and half a cell is added to reach the cell centre.
            elements[i].UpdatePosition(new Vector2(paddingOrigin.x + cellOffsetX + offset.x + (i % numberOfColumns) * totalItemWidth, -paddingOrigin.y - (currentDataIndex / numberOfColumns * totalItemHeight + cellOffsetY)));

            ++currentDataIndex;
        }
    }

    protected void Rebuild()
    {
    }
}
