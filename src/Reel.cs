/*
 * Scrolls a column of ten tiles so that a chosen value comes to rest in view. SetTargetValue must
 * run first: it spawns the tiles and computes the scroll distance. Scroll then tweens an offset
 * from 0 to that distance, and OnScroll repositions every tile, wrapping any that fall below the
 * lowest slot. Completion is reported through OnReelAnimCompleted.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Reel : MonoBehaviour
{
    public RectTransform myTransform;
    public int index;
    [SerializeField]
    protected Tile tilePrefab;
    [SerializeField]
    protected Sprite[] tileSprites;
    public System.Action<Reel> OnReelAnimCompleted;

    private float totalHeight;
    private float minY;

    private int targetValue = 0;
    private float distance = 0;

    private static DG.Tweening.Core.DOGetter<float> td;

    private int currentValue = 7;
    protected List<Tile> tiles = new List<Tile>();

    public void SetTargetValue(int value)
    {
        targetValue = value;
        totalHeight = 10 * tilePrefab.tileHeight;
        minY = float.MaxValue;
        for (int i = 0; i < 10; ++i)
        {
            Tile tile = UnityEngine.Object.Instantiate(this.tilePrefab);
            tile.myTransform.SetParent(myTransform, false);
            Vector2 pos = tile.myTransform.anchoredPosition;
            // Tile i sits (7 - i) tile heights up, so tile 7 is at zero and tile 9 at -2 heights,
            // which becomes minY.
            pos.y = (currentValue - i) * tilePrefab.tileHeight;
            tile.myTransform.anchoredPosition = pos;
            tile.SetIcon(tileSprites[i]);
            if (minY > pos.y)
            {
                minY = pos.y;
            }
            tiles.Add(tile);
        }

        if (targetValue <= currentValue)
        {
            // Covers the steps from the current value to the target plus 2 + index full loops; for
            // example, target 3 on reel 0 gives 4 tiles plus 2 loops of 10.
            distance = ((currentValue - targetValue) * tilePrefab.tileHeight) + ((2 + index) * totalHeight);
        }
        else
        {
            distance = ((10 + currentValue - targetValue) * tilePrefab.tileHeight) + ((2 + index) * totalHeight);
        }

    }

    public void Scroll()
    {
        // The getter always returns 0, so the tween runs from 0 to distance; its duration grows by
        // 0.8 s for each reel index.
        DOTween.To(()=>{return 0f;}, x => OnScroll(x), distance, 1.8f + (index * 0.8f)).OnComplete(OnScrollCompleted);
        
    }

    private void OnScrollCompleted()
    {
        if(OnReelAnimCompleted!=null)
        {
            OnReelAnimCompleted(this);
        }
    }

    private void OnScroll(float value)
    {
        for (int i = 0; i < tiles.Count; ++i)
        {
            Vector2 pos = tiles[i].myTransform.anchoredPosition;
            pos.y = (currentValue - i) * tilePrefab.tileHeight - value;
            // Any tile at or below minY is lifted by whole loops of totalHeight, so all ten tiles
            // stay within one loop.
            while (pos.y <= minY)
            {
                pos.y += totalHeight;
            }
            tiles[i].myTransform.anchoredPosition = pos;
        }
    }
}
