/*
 * Displays the images of a picture element stacked vertically in a fixed set of Image slots,
 * showing only as many slots as the element has images. Each sprite comes from passing the image
 * name to spriteProvider, so that delegate must be set before SetConfig.
 */
using UnityEngine;
using UnityEngine.UI;

public class PicFrame : MonoBehaviour
{
	public Transform dotTransorm;

	public Image[] images;

	public ImageSpriteProvider spriteProvider;

	public PicElementData Config
	{
		get;
		private set;
	}

	public PicFrame()
	{
	}

	public void SetConfig(PicElementData config)
	{
		this.Config = config;
		this.UpdateImages(config);
	}

	private void UpdateImages(PicElementData config)
	{
		float scale;
		int length = this.images.Length;
		int imageCount = config.images.Length;
		float firstY = 100f;
		float stepY = -180f;
		// One image is centred at 0; two sit at 100 and -80; a count at least the slot count uses
		// steps of 130 (130, 0, -130 for three slots). Counts in between keep 100 with -180 steps.
		// Images beyond the slot count are not shown.
		if (imageCount == 1)
		{
			firstY = 0f;
			stepY = 0f;
		}
		else if (imageCount == 2)
		{
			firstY = 100f;
			stepY = -180f;
		}
		else if (imageCount >= length)
		{
			firstY = 130f;
			stepY = -130f;
		}
		for (int i = 0; i < length; i++)
		{
			if (i >= config.images.Length)
			{
				this.images[i].gameObject.SetActive(false);
			}
			else
			{
				this.images[i].gameObject.SetActive(true);
				Vector2 anchoredPosition = this.images[i].rectTransform.anchoredPosition;
				anchoredPosition.y = firstY + stepY * i;
				this.images[i].rectTransform.anchoredPosition = anchoredPosition;
				this.images[i].sprite = this.spriteProvider(config.images[i]);
				this.images[i].SetNativeSize();
				// With more than one image, a native width over 150 is scaled down uniformly to
				// 150, e.g. 300x200 becomes 150x100.
				if (imageCount > 1 && this.images[i].rectTransform.sizeDelta.x > 150f)
				{
					scale = 150f / this.images[i].rectTransform.sizeDelta.x;
					this.images[i].rectTransform.sizeDelta *= scale;
				}
			}
		}
	}
}
