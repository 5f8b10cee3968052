/*
 * Persists one serializable value of type T per file name with BinaryFormatter, resolving the name
 * through PathUtil. Load prefers the GetPath location; when that file is missing, it copies a file
 * found under the Unity persistent data path into that location, and it reads straight from the
 * persistent path if the copy fails. Load returns default(T) when neither file exists. Save
 * mirrors this by writing to the GetPath location and retrying at the persistent data path on any
 * exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class CacheUtil<T>
{
    public static T Load(string file)
    {
        T value = default(T);
        string path = PathUtil.GetPath(file);
        FileInfo info = new FileInfo(path);
        bool exists = File.Exists(path);
        if (!exists)
        {
            string unityPath = PathUtil.GetUnityPersistentDataPath(file);
            FileInfo unityInfo = new FileInfo(unityPath);
            if (unityInfo.Exists)
            {
                // Sync the cached data from Unity persistent path
                try
                {
                    string dir = info.Directory.FullName;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    unityInfo.CopyTo(path);
                }
                catch (Exception e)
                {
                    path = unityPath;
                }

                // Checked again because path may now be either the copied file or, after a failed
                // copy, the persistent-data file.
                exists = File.Exists(path);
            }
        }

        if (exists)
        {
            // Deserialization errors are not caught here and reach the caller.
            LoadFromBinary(path, out value);
        }

        return value;
    }

    /// <summary>
    /// 獲取整個文件的內容，以二進制的形式
    /// </summary>
    private static void LoadFromBinary(string path, out T value)
    {
        using (FileStream fsRead = File.Open(path, FileMode.Open))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            value = (T)formatter.Deserialize(fsRead);
        }
    }

    /// <summary>
    /// 把緩存數據寫到文件裏
    /// </summary>
    public static void Save(T value, string file)
    {
        string path = PathUtil.GetPath(file);

        try
        {
            SaveBinary(value, path);
        }
        catch (Exception e)
        {
            path = PathUtil.GetUnityPersistentDataPath(file);
            SaveBinary(value, path);
        }
    }

    /// <summary>
    /// 保存成二進制文件
    /// </summary>
    private static void SaveBinary(T value, string path)
    {
        using (FileStream fsWrite = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fsWrite, value);
        }
    }
}
