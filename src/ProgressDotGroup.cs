/*
 * Builds a row of page-indicator dots centred on this transform and highlights one by swapping its
 * sprite. InitDotCount must run before SetIndex.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class ProgressDotGroup : MonoBehaviour {

	public Image dotPrefab;//生成小圆点预设体
	 public Sprite currentDot;//选择的小圆点图片
     public Sprite normalDot;//未选的小圆点图片
    
     public float space = 48f; //小圆点间隔
     private List<Image> dots;//存储生成的小圆点
     private int currentIndex = 0;//当前选中的小圆点
    
     /// <summary>
     /// 初始化小圆点以及间距
     /// </summary>
     /// <param name="count">The count.</param>
     public void InitDotCount(int count)
     {
         dots = new List<Image>();  
         // -count / 2 is integer division. For count 4 and space 48: -2*48 = -96, plus 24 = -72,
         // giving dots at -72, -24, 24, 72. For count 3 it gives -48, 0, 48.
         float _width = -count / 2 * space; //计算小圆点开始第一个摆放位置
         if (count % 2 == 0) //如果是偶数
             _width = _width + space / 2;
         for (int i = 0; i < count; i++) //生成小圆点，并且利用RectTransform调整位置
         {
             Image _dot = Instantiate(dotPrefab, this.transform);
             _dot.rectTransform.anchoredPosition = new Vector2(_width + (space * i), 0);
             dots.Add(_dot);
         }
     }
    
     /// <summary>
     /// 设置小圆点高亮
     /// </summary>
     public void SetIndex(int index)
     {
         // currentIndex starts at 0, so the first call resets dot 0. index must be within the
         // created dots.
         dots[this.currentIndex].sprite = normalDot;//原dot恢复到未选状态
         dots[index].sprite = currentDot;//现在的dot设置为选中状态
         this.currentIndex = index;//保存当前状态到currentIndex
     }
}
