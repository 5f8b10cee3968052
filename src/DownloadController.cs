/*
 * Caches images fetched over HTTP as PNG files under the persistent data path, each named by the
 * MD5 hash of its URL, and rebuilds sprites from those files. Download queues a URL, and DoNext
 * starts up to maxCount requests at once. Each finished request calls Done, which nulls that URL's
 * slot in loadingUrls and runs DoNext again. LateUpdate later compacts loadingUrls, so nulled
 * slots still count against maxCount until that pass runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class DownloadController : MonoSingleton<DownloadController> {
    /// <summary>
    /// Upper bound on requests running at the same time.
    /// </summary>
    private int maxCount = 5;
    Queue<string> requestURLs = new Queue<string>();
    List<string> loadingUrls = new List<string>();

    /// <summary>
    /// 根据网络链接, 获取是否有缓存的图片, 有则返回为Sprite
    /// </summary>
    public bool TryGetSprite(string url, out Sprite sprite) {
        // Returns false when no cached file exists or decoding throws. The 4 by 4 size is only a
        // starting size that LoadImage replaces with the image's own size. The sprite covers the
        // whole texture, with a centered pivot and 100 pixels per unit.
        sprite = null;
        var ret = false;

        string path = GetPath(url);

        byte[] data;
        if (FileUtil.LoadBin(path, out data)) {
            try {
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                var texture = new Texture2D(4, 4);
                texture.LoadImage(data);
                sprite = Sprite.Create(
                    texture, 
                    new Rect(0, 0, texture.width, texture.height), 
                    pivot, 
                    100f);
                ret = true;
            }
            catch (Exception e) {
                sprite = null;
            }
        }

        return ret;
    }

    /// <summary>
    /// 下载网络链接, 将下载后图片放在指定folder
    /// </summary>
    public void Download(string url) {
        // A URL that is already being fetched is matched ignoring case, while the queue check
        // below is an exact match.
        if (loadingUrls.Exists(x => StringUtil.IsEqualToIgnoreCase(x, url))) {
            return;
        }
        if (requestURLs.Contains(url)) {
            return;
        }
        requestURLs.Enqueue(url);
        DoNext();
    }
    private void DoNext() {
        var count = loadingUrls.Count;

        if (count >= maxCount) {
            return;
        }

        // Example: with maxCount 5 and 3 slots in loadingUrls, at most 2 queued URLs start now.
        int capacity = maxCount - count;

        while (capacity > 0 && requestURLs.Count > 0) {
            string url = requestURLs.Dequeue();
            capacity--;

            try {
                DoAction(url);
            }
            catch (Exception e) {
            }
        }
    }

    private void DoAction(string url) {
        // The URL is added before the request starts, so a repeated Download of it is ignored
        // while it runs.
        loadingUrls.Add(url);

        string path = GetPath(url);

        StartCoroutine(HTTPClient.GET(url, delegate (WWW www) {
            Texture2D wwwTexture = (null != www && string.IsNullOrEmpty(www.error)) ? www.texture : null;
            // A texture of exactly 8 by 8 pixels is treated like a failed download and nothing is
            // saved. Each branch still calls Done, so the slot is released.
            if (null != wwwTexture && !(wwwTexture.width == 8 && wwwTexture.height == 8)) {
                try {
                    var texture = wwwTexture;
                    var bytes = texture.EncodeToPNG();
                    FileUtil.SaveBin(path, bytes);

                    Done(url);
                }
                catch (System.Exception e) {
                    Done(url);
                }
            } else {
                Done(url);
            }
            if (null != wwwTexture) {
                // The downloaded texture is destroyed once its PNG bytes are written; TryGetSprite
                // later rebuilds a sprite from the file.
                UnityEngine.Object.Destroy(wwwTexture);
            }
        }));
    }

    private void Done(string url) {
        int idx = loadingUrls.FindIndex(x => StringUtil.IsEqualToIgnoreCase(x, url));
        if (idx >= 0) {
            // The slot is nulled rather than removed, and LateUpdate closes the gaps.
            loadingUrls[idx] = null;
        }
        DoNext();
    }

    private void LateUpdate() {
        // Shifts non-null URLs forward, keeping their order, then trims the tail. Example: [a,
        // null, b] becomes [a, b, null] with i = 2, and RemoveRange(2, 1) leaves [a, b].
        int i = 0;
        int j = 0;
        var count = loadingUrls.Count;

        for (; j < count; j++) {
            string url = loadingUrls[j];
            if (null != url) {
                if (i < j) {
                    loadingUrls[i] = url;
                    loadingUrls[j] = null;
                }
                i++;
            }
        }
        if (i < j) {
            // 这是一个很少发生的情况
            count = loadingUrls.Count;
            while (j < count) {
                loadingUrls[i++] = loadingUrls[j++];
            }
            loadingUrls.RemoveRange(i, j - i);
        }
    }

    private string GetPath(string url) {
        return PathUtil.GetUnityPersistentDataPath("/dls/" + StringUtil.GetMd5Hash(url));
    }
}
