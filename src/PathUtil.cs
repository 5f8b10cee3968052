/*
 * Joins a file name directly onto the platform cache path or Unity's persistent data path, with no
 * separator added.
 */
using UnityEngine;

public class PathUtil
{
    public static string GetPath(string fileName)
    {
        return string.Format("{0}{1}", PlatformUtils.GetCachedPath(), fileName);
    }

    public static string GetUnityPersistentDataPath(string fileName)
    {
        return string.Format("{0}{1}", Application.persistentDataPath, fileName);
    }
}
