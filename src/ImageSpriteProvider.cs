using UnityEngine;

/// <summary>
/// Looks a sprite up by its image name; null lets the caller fall back to Resources.
/// </summary>
public delegate Sprite ImageSpriteProvider(string name);
