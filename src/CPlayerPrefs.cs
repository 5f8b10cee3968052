/*
 * Wraps Unity's PlayerPrefs so that each typed getter returns a caller-supplied default when the
 * key is absent, and adds bool storage on top of the int slots, while writes go straight through
 * and Save flushes them.
 */
using UnityEngine;

public static class CPlayerPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return HasKey(key) ? PlayerPrefs.GetFloat(key) : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key, string defaultValue = null)
    {
        return HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Reads the int slot that SetBool writes, so only a stored 1 yields true; any other int under
    /// the same key, such as 2 from SetInt, yields false.
    /// </summary>
    public static bool GetBool(string key, bool defaultValue = false)
    {
        return HasKey(key) ? 1 == PlayerPrefs.GetInt(key) : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
