using System;
using System.IO;
using UnityEngine;

// Each test starts from an empty save folder and a fresh engine.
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
}
