using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Each test starts from an empty save folder and a fresh engine; Boot starts the game as the host does.
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder;
    System.Net.HttpListener server;

    protected GameTest()
    {
        saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", saveFolder);
        EngineLoop.Reset();
    }

    public virtual void Dispose()
    {
        server?.Close();
        EngineLoop.Reset();
        try { Directory.Delete(saveFolder, true); } catch (IOException) { }
    }

    // Starts a web server on a free port of this machine; it answers each path with its body, a 404
    // when that is empty, until the test ends. Gives the server's root URL.
    protected string Serve(Func<string, byte[]> body)
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        string root = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var listener = server = new System.Net.HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                byte[] bytes = body(context.Request.Url.AbsolutePath);
                context.Response.StatusCode = bytes.Length > 0 ? 200 : 404;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
        return root;
    }

    // A boot is a new process: the game's shared event listeners from an earlier run are gone.
    protected void Launch()
    {
        ((System.Collections.IDictionary)typeof(AppEventDispatcher).GetField("listeners", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Reg.EventDispatcher)).Clear();
        GameHost.Boot(saveFolder);
    }

    // Boots from the first scene and runs until Home has loaded.
    protected void Boot()
    {
        Launch();
        RunUntil(() => SceneManager.GetActiveScene().name == SceneHelper.HOME && !ScenesController.Instance.IsSceneLoading, 10f);
    }

    protected static void Run(float seconds) { GameHost.Run(seconds); }

    protected static void RunUntil(Func<bool> done, float maxSeconds)
    {
        for (float t = 0f; !done(); t += GameHost.FrameTime)
        {
            Assert.True(t < maxSeconds, "timed out");
            GameHost.Frame();
        }
    }

    // Finds a live object by name or path (as GameObject.Find) and taps its button.
    protected static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        go.GetComponent<Button>().onClick.Invoke();
        GameHost.Frame();
    }

    // Taps a button of the dialog on top, by its path inside the dialog.
    protected static void TapIn(string path) { Tap(CurrentDialog.name + "/" + path); }

    // The player closes the rewarded videos shown from now on before they pay: the app reports the close alone.
    protected static void CloseVideosEarly()
    {
        AndroidDevice.Handle("com.word.puzzle.game.connect.adbridge.AdBridge", "showRewardedVideo", a =>
        {
            AndroidDevice.UnitySendMessage("AndroidAdBridge", "OnRewardedVideoClosed", (string)a[0]);
            return null;
        });
    }

    protected static void Back()
    {
        Input.PressKey(KeyCode.Escape);
        GameHost.Frame();
    }

    protected static Dialog CurrentDialog { get { return DialogController.Instance.current; } }

    protected static void AssertNoErrors()
    {
        Assert.True(EngineLoop.Errors.Count == 0, string.Join("\n", EngineLoop.Errors));
    }
}
