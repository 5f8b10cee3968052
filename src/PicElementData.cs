/*
 * Serializable pair of image names and the word they picture, as read from level JSON.
 */
using System;

[Serializable]
public class PicElementData
{
	public string[] images;

	public string word;

	public PicElementData()
	{
	}
}
