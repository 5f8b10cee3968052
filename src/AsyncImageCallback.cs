using UnityEngine;

/// <summary>
/// AsyncImageDownload's answer: (false, null) on failure, else the texture.
/// </summary>
public delegate void AsyncImageCallback(bool success, Texture2D texture);
