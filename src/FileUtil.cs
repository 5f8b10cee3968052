/*
 * Reads and writes whole files as UTF-8 text or raw bytes, reporting success as a bool instead of
 * throwing. Loads return false without logging when the file is absent, and log an error when
 * reading fails. Saves create the parent directory first, replace any existing file and log any
 * failure.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

public class FileUtil
{
    /// <summary>
    /// 獲取整個文件的內容，以字符串的形式
    /// </summary>
    public static bool LoadString(string path, out string data)
    {
        bool succeed = false;
        // data stays null on every failure path, so callers can trust the out value only when true
        // is returned.
        data = null;
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.Exists)
        {
            try
            {
                using (FileStream fsRead = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fsRead, Encoding.UTF8))
                    {
                        data = sr.ReadToEnd();
                        succeed = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Load file '{0}' failed!", path));
                succeed = false;
            }
        }

        return succeed;
    }

    /// <summary>
    /// 把字符串寫到文件裏
    /// </summary>
    public static bool SaveString(string path, string data)
    {
        bool succeed = false;
        try
        {
            string dirPath = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // FileMode.Create truncates an existing file, so a shorter string leaves no trailing
            // bytes from the old content.
            using (FileStream fsWrite = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
            {
                // Encoding.UTF8 writes a byte-order mark, which the UTF-8 StreamReader in
                // LoadString consumes rather than returning as text.
                using (StreamWriter sw = new StreamWriter(fsWrite, Encoding.UTF8))
                {
                    sw.Write(data.ToCharArray());
                    succeed = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Save file '{0}' failed!", path));
            succeed = false;
        }

        return succeed;
    }

    /// <summary>
    /// 獲取整個文件的內容，以字節的形式
    /// </summary>
    public static bool LoadBin(string path, out byte[] bytes)
    {
        bool succeed = false;
        // Null until the read succeeds, matching the LoadString contract.
        bytes = null;
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.Exists)
        {
            try
            {
                bytes = File.ReadAllBytes(path);
                succeed = true;
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Load file '{0}' failed!", path));
                succeed = false;
            }
        }

        return succeed;
    }

    /// <summary>
    /// 把字節寫到文件裏
    /// </summary>
    public static bool SaveBin(string path, byte[] bytes)
    {
        bool succeed = false;
        try
        {
            string dirPath = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // Overwrites any existing file at path.
            File.WriteAllBytes(path, bytes);
            succeed = true;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Save file '{0}' failed!", path));
            succeed = false;
        }

        return succeed;
    }
}
