/*
 * Holds sound and music switches, loaded once into a static instance from a cache file; if loading
 * yields null, a new instance with both off-flags false is used.
 */
using UnityEngine;

[System.Serializable]
public class GameOptions
{
    private const string DATA_FILE = "/go.dat";

    public bool soundOff = false;
    public bool musicOff = false;

    public static GameOptions options = GameOptions.LoadOptions();

    public static GameOptions LoadOptions()
    {
        GameOptions options = CacheUtil<GameOptions>.Load(DATA_FILE);
        return options ?? new GameOptions();
    }

    public static void Save()
    {
        CacheUtil<GameOptions>.Save(options, DATA_FILE);
    }
}
