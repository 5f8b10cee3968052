/*
 * Wraps Unity's WWW requests in coroutines. GET starts a request, yields until it finishes, then
 * passes the WWW to a callback. The API helpers build on GET by turning the response into a model
 * or plain text. The returned IEnumerator does nothing until a MonoBehaviour runs it with
 * StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System;

public delegate void WWWCallback(WWW www);

public class HTTPClient
{
    public HTTPClient() { }

    public static IEnumerator GET(string url, WWWCallback callback)
    {
        WWW www = new WWW(url);
        yield return www;
        if (callback != null)
            callback(www);
    }

    static private bool HasError(WWW www)
    {
        return www == null || !string.IsNullOrEmpty(www.error);
    }

    #region API

    public static IEnumerator GetAvatar(string avatar, AvatarCallback callback)
    {
        return HTTPClient.GET("http://api.game.example/avatar/lists?name=" + avatar,
        (WWW www) =>
        {
            if (callback != null)
            {
                AvatarModel response = null;
                // If parsing throws, the callback gets an empty AvatarModel instead of null.
                try
                {
                    response = JsonUtility.FromJson<AvatarModel>(www.text);
                }
                catch (Exception)
                {
                    response = new AvatarModel();
                }

                callback(response);
            }
        });
    }

    public static IEnumerator DownloadText(string url, Action<string> callback = null)
    {
        return HTTPClient.GET(url, (WWW www) =>
        {
            if (callback != null)
                callback(www.text);
        });
    }
    #endregion
}
