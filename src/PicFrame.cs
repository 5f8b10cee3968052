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

	/// <summary>
	/// Stacks images vertically: one image at 0, two at 100 and -80, three or more from 130 in 130
	/// steps.
	/// </summary>
	private void UpdateImages(PicElementData config)
	{
		float single;
		int length = (int)this.images.Length;
		int length1 = (int)config.images.Length;
		float single1 = 100f;
		float single2 = -180f;
		if (length1 == 1)
		{
			single1 = 0f;
			single2 = 0f;
		}
		else if (length1 == 2)
		{
			single1 = 100f;
			single2 = -180f;
		}
		else if (length1 >= length)
		{
			single1 = 130f;
			single2 = -130f;
		}
		for (int i = 0; i < length; i++)
		{
			// Frame slots with no matching config image are hidden.
			if (i >= (int)config.images.Length)
			{
				this.images[i].gameObject.SetActive(false);
			}
			else
			{
				this.images[i].gameObject.SetActive(true);
				Vector2 anchoredPosition = this.images[i].rectTransform.anchoredPosition;
				anchoredPosition.y = single1 + single2 * (float)i;
				this.images[i].rectTransform.anchoredPosition = anchoredPosition;
				this.images[i].sprite = this.spriteProvider(config.images[i]);
				this.images[i].SetNativeSize();
				// With more than one image, wide sprites are scaled down to 150 wide, keeping
				// their aspect ratio.
				if (length1 > 1 && this.images[i].rectTransform.sizeDelta.x > 150f)
				{
					single = 150f / this.images[i].rectTransform.sizeDelta.x;
					this.images[i].rectTransform.sizeDelta *= single;
				}
			}
		}
	}
}
