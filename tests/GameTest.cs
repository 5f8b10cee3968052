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

    protected GameTest()
    {
        saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", saveFolder);
        EngineLoop.Reset();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(saveFolder, true); } catch (IOException) { }
    }

    // Boots from the first scene and runs until Home has loaded.
    protected void Boot()
    {
        GameHost.Boot(saveFolder);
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
