/*
 * Maps play modes to home button sprites through a scene-wide static instance, with serializable
 * name/sprite and mode/sprite pair types. Instance is set in Awake and cleared on destroy, so it
 * is null before any provider wakes or after one is destroyed.
 */
using System;
using UnityEngine;

[Serializable]
public class PLayModeSpritePair
{
    public PlayMode mode;
    public Sprite sprite;
}

public class HomeThemeProvider : MonoBehaviour
{
    /// <summary>
    /// 注意：数组中相同的[PlayMode]只能有一对
    /// </summary>
    [SerializeField]
    private PLayModeSpritePair[] buttonSprites;

    public static HomeThemeProvider Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public Sprite GetPlayModeSprite(PlayMode playMode)
    {
        if (buttonSprites != null)
        {
            // Matches by mode; returns null when the array is missing or has no entry for the
            // mode.
            var entry = buttonSprites.Find(x => x.mode == playMode);
            if (entry != null)
            {
                return entry.sprite;
            }
        }

        return null;
    }
}

[Serializable]
public class ImageNameSpritePair
{
    public string Name;
    public Sprite Sprite;
}
