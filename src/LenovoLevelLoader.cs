/*
 * Loads a JSON text resource into an array of level configs and hands them out one at a time,
 * starting a new shuffled pass once every level has been served. LoadLevels must run first, since
 * GetNextLevel and NewSession both use the array it fills.
 */
using System;
using UnityEngine;

public class LenovoLevelLoader
{
    public void LoadLevels()
    {
        var lenovoLevelText = Resources.Load<TextAsset>( "Misc/lenovo_levels" );
        var lenovoLevels = JsonUtility.FromJson<LenovoLevels>( lenovoLevelText.text );
        levels = lenovoLevels.levels;
        NewSession();
    }

    LenovoLevelConfig[] levels;
    int levelIndex;
    public LenovoLevelConfig GetNextLevel()
    {
        if ( levelIndex >= levels.Length )
        {
            NewSession();
        }
        // The post-increment returns the current level and moves the index on for the next call.
        return levels[ levelIndex++ ];
    }

    public void NewSession()
    {
        levelIndex = 0;
        var isDoneGuide = CPlayerPrefs.GetBool( "done_lenovo_guide", false );
        if ( isDoneGuide == false )
        {
            levels.Shuffle( 1 );
        }
        else
        {
            levels.Shuffle();
        }
    }
}

[Serializable]
internal class LenovoLevels
{
    public LenovoLevelConfig[] levels;
}

[Serializable]
public class LenovoLevelConfig
{
    public PieceImageData[] pieces;
    public PieceImageData[] answers;
    public string word;
}

[Serializable]
public class PieceImageData
{
    public string image;
    public float x;
    public float y;
    public float rotation;
    public float scale;
    public int unDrag;
}
