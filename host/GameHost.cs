using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does Unity's part for the game's scripts: registers the scenes with their root objects, loads the
// first scene and runs the frames. The dialog registry's types and views are in the GameMaster view.
public static class GameHost
{
    public const string FirstScene = "Launch";
    public const float FrameTime = 1f / 30f;

    public static readonly List<string> Log = new List<string>();
    static int scenesSeen;
    static Dialog dialogSeen;
    public static Action<string> Print = line => { };

    public static void Boot(string saveFolder)
    {
        Directory.CreateDirectory(saveFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath(saveFolder));
        EngineLoop.Reset();
        Log.Clear();
        scenesSeen = 0;
        dialogSeen = null;
        RegisterScenes();
        SceneManager.LoadScene(FirstScene);
    }

    static void RegisterScenes()
    {
        SceneManager.RegisterScene(FirstScene, () => Views.Spawn("Scenes/Launch"));
        // Each scene that SceneHelper loads is one view of its root objects, under its own name.
        foreach (string scene in new[] { SceneHelper.HOME, SceneHelper.MAIN, SceneHelper.LEVEL_LIST, SceneHelper.DAILY_CHALLENGE,
            SceneHelper.TIME_LIMITED, SceneHelper.MOLE, SceneHelper.NAIL_IT, SceneHelper.TOOTH, SceneHelper.SNAKE,
            SceneHelper.PIC2WORD, SceneHelper.FIND_MODE, SceneHelper.LENOVO })
        {
            SceneManager.RegisterScene(scene, () => Views.Spawn("Scenes/" + scene));
        }
    }

    static void Note(string line)
    {
        Log.Add(line);
        Print(line);
    }

    public static void Frame()
    {
        EngineLoop.Step(FrameTime);
        while (scenesSeen < SceneManager.loadedScenes.Count) Note("scene " + SceneManager.loadedScenes[scenesSeen++]);
        Dialog current = DialogController.Instance != null ? DialogController.Instance.current : null;
        if (current != null && !ReferenceEquals(current, dialogSeen)) Note("dialog " + current.dialogType);
        dialogSeen = current;
    }

    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Frame();
    }
}
