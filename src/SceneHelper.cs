using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes and the scene's controller, over ScenesController. A Goto call with false does
/// nothing when that scene is already the active one; true loads it again. The leaves transition
/// plays only when a scene controller is being left, so the first load after boot has none.
/// </summary>
public static class SceneHelper
{
    public const string HOME = "Home";
    public const string MAIN = "Main";
    public const string LEVEL_LIST = "LevelList";
    public const string DAILY_CHALLENGE = "DailyChallenge";
    public const string TIME_LIMITED = "TimeLimited";
    public const string MOLE = "WhacAMole";
    public const string NAIL_IT = "NailIt";
    public const string TOOTH = "Tooth";
    public const string SNAKE = "Snake";
    public const string PIC2WORD = "Pic2Word";
    public const string FIND_MODE = "FindWord";
    public const string LENOVO = "Lenovo";

    public static void ChangeController(BaseController controller)
    {
        var scenes = ScenesController.Instance;
        if (null != scenes)
        {
            scenes.ChangeSceneController(controller);
        }
    }

    static BaseController GetController()
    {
        var scenes = ScenesController.Instance;
        return null != scenes ? scenes.GetSceneController() : null;
    }

    public static void OnEscape()
    {
        var controller = GetController();
        if (null != controller)
        {
            controller.OnEscape();
        }
    }

    /// <summary>
    /// The id of the level being played: the classic level on the main screen, the day's level in
    /// the daily challenge, and null anywhere else.
    /// </summary>
    public static string GetCurrentActiveLevelId()
    {
        var controller = GetController();
        if (controller is MainController)
        {
            var levels = MonoSingleton<LevelController>.Instance;
            var levelInfo = levels.GetLevelInfo(levels.GetCurrentChapter(), levels.GetCurrentLevel());
            return null != levelInfo ? levelInfo.id : null;
        }
        if (controller is Activities.DailyChallenge.DailyChallengeController)
        {
            var levelInfo = MonoSingleton<DailyController>.Instance.GetAvailableLevelInfo();
            return null != levelInfo ? levelInfo.id : null;
        }
        return null;
    }

    /// <summary>
    /// The daily challenge's ordinal inside it (10001 and up), otherwise the classic current level's
    /// ordinal, 0 before the levels have loaded.
    /// </summary>
    public static int GetCurrentActiveLevelOrdinal()
    {
        if (GetController() is Activities.DailyChallenge.DailyChallengeController)
        {
            return MonoSingleton<DailyController>.Instance.GetAvailableLevelOrdinal();
        }
        var levels = MonoSingleton<LevelController>.Instance;
        return null != levels ? levels.GetCurrentLevelOrdinal() : 0;
    }

    /// <summary>
    /// Modes are numbered as PlayModeController and SnakeGuideDialog number them: 1 snake, 2 mole,
    /// 3 nail it, 4 tooth, 5 emoji (picture to word), 6 find, 7 lenovo. Any other goes home.
    /// </summary>
    public static void StartGameMode(int mode, bool forceReloadIfInside)
    {
        switch (mode)
        {
            case 1:
                GotoSnakeScene(forceReloadIfInside);
                break;
            case 2:
                GotoMoleScene(forceReloadIfInside);
                break;
            case 3:
                GotoNailItScene(forceReloadIfInside);
                break;
            case 4:
                GotoToothScene(forceReloadIfInside);
                break;
            case 5:
                GotoPic2WordScene(forceReloadIfInside);
                break;
            case 6:
                GotoFindModeScene(forceReloadIfInside);
                break;
            case 7:
                GotoLenovoModeScene(forceReloadIfInside);
                break;
            default:
                GotoHomeScene(forceReloadIfInside);
                break;
        }
    }

    public static void GotoHomeScene(bool forceFullLoad = false)
    {
        LoadScene(HOME, forceFullLoad);
    }

    public static void GotoMainScene(bool forceReloadIfInside = false)
    {
        LoadScene(MAIN, forceReloadIfInside);
    }

    public static void GotoLevelListScene(bool forceReloadIfInside = false)
    {
        LoadScene(LEVEL_LIST, forceReloadIfInside);
    }

    public static void GotoDailyChallengeScene(bool forceReloadIfInside = false)
    {
        LoadScene(DAILY_CHALLENGE, forceReloadIfInside);
    }

    public static void GotoTimeLimitedScene(bool forceReloadIfInside = false)
    {
        LoadScene(TIME_LIMITED, forceReloadIfInside);
    }

    public static void GotoMoleScene(bool forceReloadIfInside = false)
    {
        LoadScene(MOLE, forceReloadIfInside);
    }

    public static void GotoNailItScene(bool forceReloadIfInside = false)
    {
        LoadScene(NAIL_IT, forceReloadIfInside);
    }

    public static void GotoToothScene(bool forceReloadIfInside = false)
    {
        LoadScene(TOOTH, forceReloadIfInside);
    }

    public static void GotoSnakeScene(bool forceReloadIfInside = false)
    {
        LoadScene(SNAKE, forceReloadIfInside);
    }

    public static void GotoPic2WordScene(bool forceReloadIfInside = false)
    {
        LoadScene(PIC2WORD, forceReloadIfInside);
    }

    public static void GotoFindModeScene(bool forceReloadIfInside = false)
    {
        LoadScene(FIND_MODE, forceReloadIfInside);
    }

    public static void GotoLenovoModeScene(bool forceReloadIfInside = false)
    {
        LoadScene(LENOVO, forceReloadIfInside);
    }

    static void LoadScene(string sceneName, bool forceReloadIfInside)
    {
        var scenes = ScenesController.Instance;
        if (null == scenes)
        {
            Debug.LogWarning("No ScenesController to load " + sceneName);
            return;
        }
        if (!forceReloadIfInside && null != scenes.GetSceneController() &&
            StringUtil.IsEqualToIgnoreCase(SceneManager.GetActiveScene().name, sceneName))
        {
            return;
        }
        scenes.LoadScene(sceneName, null != scenes.GetSceneController());
    }
}
