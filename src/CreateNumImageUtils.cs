/*
 * Shows a number as a row of sprite images centred on numImageParent. numSpriteList holds digit
 * sprites at indexes 0–9 and, at index 10, a sprite placed before the digits. NumImageInit clears
 * the old icons and builds the sprite sequence. It then instantiates one numImagePrefab per
 * sprite, spaced iconDistance apart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreateNumImageUtils : MonoBehaviour
{
    public Transform numImageParent;
    public GameObject numImagePrefab;

    public List<Sprite> numSpriteList = new List<Sprite>();

    private List<Sprite> spriteList = new List<Sprite>();

    public void NumImageInit(float iconDistance, int num)
    {
        foreach (Transform child in numImageParent)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect only at the end of the frame, so the old children are detached now
        // to leave the parent empty for the new icons.
        numImageParent.DetachChildren();
        spriteList.Clear();

        if (num == 0)
        {
            spriteList.Add(numSpriteList[0]);
        }
        else
        {
            // Peels digits from the right and inserts each at the front, so 305 gives 3, 0, 5; num
            // must be non-negative because each remainder indexes numSpriteList directly.
            for (; num != 0; num /= 10)
            {
                spriteList.Insert(0, numSpriteList[num % 10]);
            }
        }

        spriteList.Insert(0, numSpriteList[10]);

        int leftNum;

        // An odd count puts the middle sprite at x = 0 and alternates outward, right then left;
        // for three sprites, index 1 sits at 0, index 2 at +iconDistance and index 0 at
        // −iconDistance.
        if (spriteList.Count % 2 != 0)
        {
            leftNum = (spriteList.Count - 1) / 2;

            GameObject firstIcon = Instantiate(numImagePrefab, numImageParent);
            firstIcon.GetComponent<Image>().sprite = spriteList[leftNum];
            firstIcon.GetComponent<Image>().SetNativeSize();
            firstIcon.transform.localPosition = Vector3.zero;

            for (int i = 0, direction = 1; i < spriteList.Count - 1; i++)
            {

                GameObject otherIcon = Instantiate(numImagePrefab, numImageParent);
                otherIcon.GetComponent<Image>().sprite = spriteList[leftNum + direction * (i / 2 + 1)];
                otherIcon.GetComponent<Image>().SetNativeSize();
                otherIcon.transform.localPosition = new Vector3(iconDistance * direction * (i / 2 + 1), 0);
                direction *= -1;
            }
        }
        else
        {
            leftNum = (spriteList.Count - 2) / 2;
            // An even count straddles the centre at ±iconDistance/2, and the running index steps
            // by i with alternating sign; four sprites are placed in the order 1, 2, 0, 3 at −0.5,
            // +0.5, −1.5 and +1.5 times iconDistance.
            for (int i = 0, direction = -1; i < spriteList.Count; i++)
            {
                leftNum = leftNum + i * direction;
                GameObject otherIcon = Instantiate(numImagePrefab, numImageParent);
                otherIcon.GetComponent<Image>().sprite = spriteList[leftNum];
                otherIcon.GetComponent<Image>().SetNativeSize();
                if (i <= 1)
                {
                    otherIcon.transform.localPosition = new Vector3(iconDistance / 2f * direction * (i / 2 + 1), 0);
                }
                else
                {
                    otherIcon.transform.localPosition = new Vector3(iconDistance / 2f * direction + iconDistance * direction * (i / 2), 0);
                }

                direction *= -1;
            }
        }
    }
}
