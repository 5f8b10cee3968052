/*
 * Keeps a local cache of downloaded files in the app's persistent data folder, each named from its
 * URL. DownloadFile reports false at once when the file is already cached. Otherwise it trims the
 * cache, downloads asynchronously to a .tmp file, renames that file on success and reports true.
 * The URL, target path and callback are held in fields, so each concurrent download needs its own
 * instance.
 */
using System.Text;
using System.Net;
using System.IO;
using System;
using System.ComponentModel;
using System.Linq;
public class DownloadManager
{
    public static string PREFIX = "vdad_";
    public static string TMP = ".tmp";

    public static int MAX_CACHE_NUM = 20;

    private string url;
    private string localFile;

    private Action<bool> onCompletedAction;

    public DownloadManager()
    {

    }

    public void DownloadFile(string url, Action<bool> onCompletedAction)
    {
        if (string.IsNullOrEmpty(url))
        {
            // An empty URL returns without ever calling the callback.
            return;
        }
        this.url = url;
        this.localFile = GetLocalFile(url);
        this.onCompletedAction = onCompletedAction;

        if (File.Exists(localFile))
        {
            NotifyCompleted(false);
        }
        else
        {
            DeleteOldFiles();
            DoDownload();
			PlatformUtils.ReportEvent(FloatVideoAd.CATE, FloatVideoAd.ACT_DOWNLOAD_VIDEO, string.Empty);
        }
    }

    private void DoDownload()
    {
        WebClient wc = new WebClient();
        wc.DownloadFileCompleted += OnDownloadCompleted;
        wc.DownloadFileAsync(new Uri(url), localFile + TMP);
    }

    public void OnDownloadCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // On error the callback is never raised, as there is no file to play, and the partial
        // .tmp file is deleted.
        if (e == null || e.Error == null)
        {
            // The rename happens only after a finished download, so File.Exists in DownloadFile
            // never sees a partial file.
            File.Move(localFile + TMP, localFile);
            NotifyCompleted(true);
        }
        else
        {
            File.Delete(localFile + TMP);
        }
    }

    public static string GetLocalFile(string url)
    {
        string ext = Path.GetExtension(url);

        byte[] b = Encoding.UTF8.GetBytes(url);
        // Base64 of the URL makes a name unique per URL.
        string base64Url = Convert.ToBase64String(b).Replace('/', '_');

        string localFile = UnityEngine.Application.persistentDataPath + "/" + PREFIX + base64Url + ext;
        return localFile;
    }

    public static bool IsFileExit(string url)
    {
        string localFile = GetLocalFile(url);
        return File.Exists(localFile);
    }

    public void NotifyCompleted(bool isDownload)
    {
        if (onCompletedAction != null)
        {
            onCompletedAction(isDownload);
        }
    }

    public void DeleteOldFiles()
    {
        DirectoryInfo root = new DirectoryInfo(UnityEngine.Application.persistentDataPath);

        //得到总文件夹中的所有文件
        FileInfo[] files = root.GetFiles(PREFIX+"*");

        // Example: with 23 prefixed files, the 3 with the oldest LastWriteTime are deleted,
        // leaving 20 before the new download adds one more.
        if (files.Length > MAX_CACHE_NUM)
        {
            var fs = files.OrderBy(f => { return f.LastWriteTime; });
            //删除文件
            var enumerator = fs.GetEnumerator();
            for (int i = 0; i < fs.Count() - MAX_CACHE_NUM; i++)
            {
                if (enumerator.MoveNext())
                {
                    enumerator.Current.Delete();
                }
            }

        }
    }
}
