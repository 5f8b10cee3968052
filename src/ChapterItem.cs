using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one chapter row in one of three states by comparing its chapter with the current unlocked
/// chapter. Earlier chapters are cleared, with a star light. The current one shows its level
/// progress. Later ones are locked behind a mask. isExpanding only chooses the open or closed
/// toggle sprite for reachable chapters; locked chapters always show the closed sprite.
/// </summary>
public class ChapterItem : MonoBehaviour
{
	public Button toggleButton;

	public Text nameText;

	public Text progressText;

	public Image clearBgImage;

	public Image starLightImage;

	public Image maskBgImage;

	public Sprite openSprite;

	public Sprite closeSprite;

	public ChapterItemData itemData;

	public void Initialize()
	{
	}

	public void SetData(ChapterItemData itemData, bool isExpanding)
	{
		this.itemData = itemData;
		nameText.text = string.Format("Chapter {0}", itemData.chapter);
		if (itemData.chapter < itemData.currentUnlockedChapter)
		{
			toggleButton.image.sprite = ((!isExpanding) ? closeSprite : openSprite);
			clearBgImage.enabled = true;
			clearBgImage.gameObject.SetActive(value: true);
			starLightImage.gameObject.SetActive(value: true);
			progressText.gameObject.SetActive(value: false);
			maskBgImage.gameObject.SetActive(value: false);
		}
		else if (itemData.chapter == itemData.currentUnlockedChapter)
		{
			toggleButton.image.sprite = ((!isExpanding) ? closeSprite : openSprite);
			// The background object stays active but its Image component is turned off. Because
			// the cleared branch turns the Image back on, both lines are needed whenever this item
			// is reused.
			clearBgImage.enabled = false;
			clearBgImage.gameObject.SetActive(value: true);
			starLightImage.gameObject.SetActive(value: false);
			// currentLevel is treated as the level being played, so finished levels are one less.
			// For example, currentLevel 4 with 20 levels shows "3/20".
			progressText.text = string.Format("{0}/{1}", itemData.currentLevel - 1, itemData.levelCount);
			progressText.gameObject.SetActive(value: true);
			maskBgImage.gameObject.SetActive(value: false);
		}
		else
		{
			toggleButton.image.sprite = closeSprite;
			clearBgImage.gameObject.SetActive(value: false);
			starLightImage.gameObject.SetActive(value: false);
			progressText.gameObject.SetActive(value: false);
			// Only locked chapters show the mask. Every branch sets each object's active state, so
			// reusing the item for a different chapter leaves no stale visuals.
			maskBgImage.gameObject.SetActive(value: true);
		}
	}
}
