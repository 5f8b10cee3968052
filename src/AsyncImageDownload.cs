using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

public class AsyncImageDownload : MonoBehaviour
{
    private static AsyncImageDownload instance;

    private void Awake()
    {
        Init();
    }

    public AsyncImageDownload GetInstance()
    {
        return Instance;
    }

    public AsyncImageDownload Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject singletonObject = new GameObject("AsyncImageDownload");
                instance = singletonObject.AddComponent <AsyncImageDownload>();
                DontDestroyOnLoad(singletonObject);
                // Init only creates the cache directory when it is absent, so the second call from
                // Awake does nothing more.
                instance.Init();
            }
            return instance;
        }
    }

    private bool Init()
    {
        if(!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return true;
    }

    public void SetAsyncImage(string url, AsyncImageCallback callback)
    {
        // The cache file has no extension; its name is just the 32-character hash.
        if(!File.Exists(path + Md5Sum(url)))
        {
            DownloadImage(url, callback);
        }
        else
        {
            LoadLocalImage(url, callback);
        }
    }

    private void DownloadImage(string url, AsyncImageCallback callback)
    {
        StartCoroutine(HTTPClient.GET(url, (WWW www) => {
            if(www == null || !string.IsNullOrEmpty(www.error))
            {
                if(callback != null)
                {
                    callback(false, null);
                }
                return;
            }

            Texture2D texture = www.texture;

            // The texture is re-encoded as PNG whatever format the server sent. The file is
            // written before the callback runs, so any later request for the same URL takes the
            // local branch.
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(path + Md5Sum(url), bytes);
            if(callback != null)
            {
                callback(true, texture);
            }
            return;
        }));
    }

    private void LoadLocalImage(string url, AsyncImageCallback callback)
    {
        string localUrl = "file:///" + path + Md5Sum(url);
        StartCoroutine(HTTPClient.GET(localUrl, (WWW www) => {
            if(www == null || !string.IsNullOrEmpty(www.error))
            {
                if(callback != null)
                {
                    callback(false, null);
                }
                return;
            }

            Texture2D texture = www.texture;
            if(callback != null)
            {
                callback(true, texture);
            }
            return;
        }));
    }

    public string path
    {
        get
        {
            return Application.persistentDataPath + "/ImageCache/";
        }
    }

    public string Md5Sum(string input)
    {
        MD5 md5Hash = MD5.Create();
        // Encoding.ASCII replaces each non-ASCII character with '?' before hashing.
        byte [] data = Encoding.ASCII.GetBytes(input);
        byte [] hash = md5Hash.ComputeHash(data);

        StringBuilder sb = new StringBuilder();
        int i;
        for (i = 0; i < hash.Length; ++i)
        {
            // "X2" gives two uppercase hex digits per byte, so the 16-byte hash becomes 32
            // characters.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
