/*
 * Turns a shop item's particle effect on only while the item is near world y = 0. Start hides the
 * child Particle System and launches Init. After a short wait, Init finds the scroll area and the
 * item by climbing a fixed number of parents and sets the half-height. Update then compares the
 * item's world y with that range every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class ShopParticleUtils : MonoBehaviour
{
    //粒子系统
    public GameObject part;
    //商城界面滚动区域
    public RectTransform scrollRect;
    //商城的某个item
    public Transform shopItem;
    //是否是圣诞节的特殊排版
    public bool isChristmasParticle;
    //滚动区域的高度的一半
    private float height;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Init());
        part = transform.Find("Particle System").gameObject;
        part.SetActive(false);
    }

    IEnumerator Init()
    {
        yield return new WaitForSeconds(0.1f);
        if (!isChristmasParticle)
        {
            // A missing ancestor throws and ends Init early; height then stays 0, so the check in
            // SwitchParticle never passes and the particles stay off.
            try
            {
                scrollRect = transform.parent.parent.parent.parent.parent.parent.GetComponent<RectTransform>();
                shopItem = transform.parent.parent;
            }
            catch
            {
                yield break;
            }
        }
        else
        {
            try
            {
                scrollRect = transform.parent.parent.parent.parent.parent.GetComponent<RectTransform>();
                shopItem = transform.parent;
            }
            catch
            {
                yield break;
            }
        }

        // Example: a rect 1200 tall gives 600 / 100 = 6, so the particles show while the item's y
        // lies strictly between -6 and 6.
        height = Mathf.Abs(scrollRect.rect.height / 2) / 100;
    }

    // Update is called once per frame
    void Update()
    {
        if (shopItem != null && scrollRect != null)
        {
            SwitchParticle();
        }
    }
    private void SwitchParticle()
    {

            Vector3 vec1 = Vector3.zero;
            Vector3 vec2 = shopItem.position;
            var distance = vec1.y - vec2.y;
            if (Mathf.Abs(distance) < height)
            {
                if (!part.activeSelf)
                {
                    part.SetActive(true);
                }
            }
            else
            {
                if (part.activeSelf)
                {
                    part.SetActive(false);
                }
            }

    }
}
