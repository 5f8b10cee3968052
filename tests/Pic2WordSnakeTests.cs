/*
 * Drives the picture-to-word and snake modes through the GameTest harness. Each test boots, enters
 * a scene through SceneHelper and waits for the load to finish. Picture-to-word pairs are made by
 * calling the operating zone's pointer-down and pointer-up handlers directly. The snake is steered
 * with simulated mouse input, and the snake tests rest on the shipped level 1 and level 2 layouts.
 * The static try flag and pending snake reward on Reg are cleared in the constructor and in
 * Dispose, so no test inherits them from another.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Picture-to-word and snake modes, entered directly; the snake is steered by drags, as a player does.
public class Pic2WordSnakeTests : GameTest
{
    /// <summary>
    /// Clears the static run state before the test too, because an earlier test class may have left
    /// it set.
    /// </summary>
    public Pic2WordSnakeTests() { ClearRun(); }

    static void ClearRun() { Reg.isInTryMode = false; Reg.RewardsForSnakeTry = 0; }

    // The scene controller is let go as a scene change would, so its event listeners leave with it;
    // the try flag and pending reward, kept for the whole app run, go too.
    public override void Dispose()
    {
        ClearRun();
        base.Dispose();
    }

    /// <summary>
    /// Unlike the mini-game entry it does not boot, so each test boots first; it waits only for the
    /// scene load to finish, for up to 5 s.
    /// </summary>
    static void Enter(System.Action go)
    {
        go();
        RunUntil(() => !ScenesController.Instance.IsSceneLoading, 5f);
    }

    // ---- picture to word ----

    static Pic2WordOperatingZone Zone { get { return Object.FindObjectOfType<Pic2WordOperatingZone>(); } }
    /// <summary>
    /// Only the pictures under the current zone count, so a round's frames are read fresh on each
    /// use.
    /// </summary>
    static PicFrame[] Pics { get { return Zone.GetComponentsInChildren<PicFrame>(); } }
    /// <summary>
    /// The word frame whose word equals the picture's configured word; First throws if the round
    /// lacks it.
    /// </summary>
    static WordFrame WordOf(PicFrame pic) { return Zone.GetComponentsInChildren<WordFrame>().First(w => w.Word == pic.Config.word); }
    /// <summary>
    /// Any word other than the picture's own, so it needs at least two words in the round.
    /// </summary>
    static WordFrame WrongWordOf(PicFrame pic) { return Zone.GetComponentsInChildren<WordFrame>().First(w => w.Word != pic.Config.word); }
    /// <summary>
    /// Sets the raycast hit to the component's object, because the zone reads the pressed or
    /// released frame from there.
    /// </summary>
    static PointerEventData At(Component c) { return new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = c.gameObject } }; }

    /// <summary>
    /// Press on one frame and release on another, with a frame after each, so the zone sees a
    /// finished drag; the drag can run either way.
    /// </summary>
    static void Join(Component from, Component to)
    {
        Zone.OnPointerDown(At(from));
        GameHost.Frame();
        Zone.OnPointerUp(At(to));
        GameHost.Frame();
    }

    static string Score { get { return GameObject.Find("Pic2Word/ScoreText").GetComponent<Text>().text; } }
    static float[] Hearts { get { return Enumerable.Range(0, 3).Select(i => GameObject.Find("Pic2Word/Hearts/Heart" + i).GetComponent<Image>().color.a).ToArray(); } }

    [Fact]
    public void Pic2WordRoundShowsPicturesAndWords()
    {
        Boot();
        Enter(() => SceneHelper.GotoPic2WordScene());
        Assert.Contains("scene Pic2Word", GameHost.Log);
        PicFrame[] pics = Pics;
        // A round shows two or three pictures.
        Assert.InRange(pics.Length, 2, 3);
        Assert.All(pics, p => Assert.Equal(p.Config.word, WordOf(p).wordText.text));
        // The first image named in each picture's config is the sprite it shows.
        Assert.All(pics, p => Assert.Equal(p.Config.images[0], p.images[0].sprite.name));
        Assert.Equal("0", Score);
        AssertNoErrors();
    }

    [Fact]
    public void Pic2WordRightPairsScoreAndAWrongPairCostsAHeart()
    {
        Boot();
        Enter(() => SceneHelper.GotoPic2WordScene());
        foreach (PicFrame pic in Pics) Join(pic, WordOf(pic));
        // A finished round adds 10, whatever the number of pairs in it.
        Assert.Equal("10", Score);
        // 1.5 s lets the next round lay out before the wrong pair is drawn.
        Run(1.5f);
        PicFrame first = Pics[0];
        Join(WrongWordOf(first), first);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts);
        Assert.Equal("10", Score);
        AssertNoErrors();
    }

    [Fact]
    public void Pic2WordRunEndsWithTheContinueDialogThenTheResultDialog()
    {
        Boot();
        Enter(() => SceneHelper.GotoPic2WordScene());
        foreach (PicFrame pic in Pics) Join(pic, WordOf(pic));
        Run(1.5f);
        LoseRounds(3);
        RunUntil(() => CurrentDialog is ModeContinueDialog, 3f);
        // Tap finds the button by its bare name, so the dialog's path is not needed here.
        Tap("ModeContinue");
        RunUntil(() => CurrentDialog == null, 2f);
        // A continue refills the hearts and keeps the score.
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts);
        Assert.Equal("10", Score);
        LoseRounds(3);
        RunUntil(() => CurrentDialog is ModeContinueDialog, 3f);
        int balance = CurrencyController.GetBalance();
        Tap("ModeNoThanks");
        Run(0.5f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Assert.Equal(10, CPlayerPrefs.GetInt("best_score"));
        // The reward for a score of 10 is 1 coin.
        Assert.Equal(balance + 1, CurrencyController.GetBalance());
        // Restart closes the reward dialog and resets the score and hearts.
        Tap("RewardRestart");
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Assert.Equal("0", Score);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts);
        AssertNoErrors();
    }

    static void LoseRounds(int count)
    {
        // Each pass draws one wrong pair and waits 1.5 s for the next round; three passes from
        // full hearts end the run.
        for (int i = 0; i < count; i++)
        {
            PicFrame pic = Pics[0];
            Join(pic, WrongWordOf(pic));
            Run(1.5f);
        }
    }

    [Fact]
    public void PairMatchingRules()
    {
        Boot();
        Enter(() => SceneHelper.GotoPic2WordScene());
        // Plays rounds correctly until one has three pictures, giving up after 20 rounds.
        for (int rounds = 0; Pics.Length < 3; rounds++)
        {
            Assert.True(rounds < 20, "no round of three");
            foreach (PicFrame pic in Pics) Join(pic, WordOf(pic));
            Run(1.5f);
        }
        string score = Score;
        PicFrame[] pics = Pics;
        // The same right pair twice counts once: two pairs of three leave the round open.
        Join(pics[0], WordOf(pics[0]));
        Join(WordOf(pics[0]), pics[0]);
        Join(pics[1], WordOf(pics[1]));
        Run(1.5f);
        Assert.Equal(score, Score);
        // The third picture is the same object, which shows no new round has started.
        Assert.Same(pics[2], Pics[2]);
        // A drop on the same kind draws nothing; a word dragged to its picture matches too.
        Join(pics[2], pics[1]);
        Assert.Equal(score, Score);
        Join(WordOf(pics[2]), pics[2]);
        // The third pair finishes the round, adding 10 to the score kept from before.
        Assert.Equal((int.Parse(score) + 10).ToString(), Score);
        // From the second round on, a round not finished in time is lost.
        Run(8.5f);
        // One heart has dimmed to 0.4.
        Assert.Contains(0.4f, Hearts);
        // A level of four items lays out three pairs, and those three finish the round.
        Run(1.5f);
        score = Score;
        // Four items are given directly to the zone, bypassing the level files.
        Zone.SetData(JsonUtility.FromJson<PicLevelDataLoader.PicLevelConfig>("{\"items\": [{\"images\": [\"sun\"], \"word\": \"SUN\"}, "
            + "{\"images\": [\"moon\"], \"word\": \"MOON\"}, {\"images\": [\"star\"], \"word\": \"STAR\"}, {\"images\": [\"cat\"], \"word\": \"CAT\"}]}"));
        // Half a second lets the zone lay out the new round.
        Run(0.5f);
        Assert.Equal(3, Pics.Length);
        foreach (PicFrame pic in Pics) Join(pic, WordOf(pic));
        Assert.Equal((int.Parse(score) + 10).ToString(), Score);
        AssertNoErrors();
    }

    [Fact]
    public void Pic2WordTryRunEndsWithTheFinishDialog()
    {
        Boot();
        // Set after boot but before entering the scene, so the mode starts as a trial.
        Reg.isInTryMode = true;
        Enter(() => SceneHelper.GotoPic2WordScene());
        Assert.True(GameObject.Find("Pic2Word/ChallengeTargetMask") != null);
        LoseRounds(3);
        // A lost trial ends in the finish dialog with a Give Up button, not the continue offer.
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 3f);
        Assert.Equal("Give Up", DialogText("GiveUpButton/Text"));
        AssertNoErrors();
    }

    // ---- snake ----

    static string DialogText(string path) { return CurrentDialog.transform.Find(path).GetComponent<Text>().text; }

    static SnakeHead Snake { get { return Object.FindObjectOfType<SnakeHead>(); } }

    // Drags the snake sideways by dx; it slides there over 0.15 s while the level scrolls on.
    static void Steer(float dx)
    {
        Input.mousePosition = new Vector3(500, 300);
        Input.SetMouseButton(0, true);
        GameHost.Frame();
        Input.mousePosition = new Vector3(500 + dx, 300);
        GameHost.Frame();
        Input.SetMouseButton(0, false);
    }

    static T Spawned<T>(System.Func<T, bool> match) where T : Component
    {
        T found = null;
        // Checks once a frame for up to 3 s; the assignment inside the condition keeps the match
        // that ended the wait.
        RunUntil(() => (found = Object.FindObjectsOfType<T>().FirstOrDefault(match)) != null, 3f);
        return found;
    }

    /// <summary>
    /// Only live blocks that have cell info are matched, so a block that is already spent is not
    /// picked again.
    /// </summary>
    static NewSnakeBlock Block(string word) { return Spawned<NewSnakeBlock>(b => b.cellInfo != null && b.cellInfo.Word == word && b.isAlive()); }

    static string SnakeText(string name) { return GameObject.Find("Snake/" + name).GetComponent<Text>().text; }

    // Level 1's left lane holds a food, the answer CAT and a blank barrier.
    [Fact]
    public void SnakeSteeredThroughFoodAWordAndABarrier()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        Assert.Equal("Level: 1", SnakeText("LevelText"));
        Steer(-367);
        // Taking the food in the left lane brings the snake's length to 5.
        RunUntil(() => Snake.Length == 5, 2f);
        Assert.Equal("5", SnakeText("Zone/Snake/Length"));
        NewSnakeBlock cat = Block("CAT");
        // Passing the answer CAT adds a word and costs no length.
        RunUntil(() => !cat.isAlive(), 2f);
        Assert.Equal("Words: 1", SnakeText("ScoreText"));
        Assert.Equal(5, Snake.Length);
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 5f);
        // The blank barrier leaves 2 units at the finish, and the finish dialog awards 5 diamonds.
        Assert.Equal(2, Snake.Length);
        Assert.Equal("+ 5", DialogText("GotDiamond/Text"));
        AssertNoErrors();
    }

    [Fact]
    public void SnakeFinishesALevelAndGoesOnToTheNext()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        // Straight up the middle lane: a blank barrier, a food, then the answer SUN.
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 5f);
        Assert.Equal(2, Snake.Length);
        Assert.Equal("+ 5", DialogText("GotDiamond/Text"));
        // Give Up goes back to Home and keeps the 5 diamonds as a pending reward on Reg.
        Tap("GiveUpButton");
        RunUntil(() => SceneHelper.HOME == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name && !ScenesController.Instance.IsSceneLoading, 3f);
        Assert.Equal(5, Reg.RewardsForSnakeTry);
        Enter(() => SceneHelper.GotoSnakeScene());
        // Re-entering starts the next level, shown as level 2, with a length of 5.
        Assert.Equal("Level: 2", SnakeText("LevelText"));
        Assert.Equal(5, Snake.Length);
        AssertNoErrors();
    }

    [Fact]
    public void SnakeWinsDiamondsKeptWhenTheDoublingVideoIsClosedEarly()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 5f);
        // Set up before the tap, so the doubling video closes without paying out.
        CloseVideosEarly();
        Tap("WatchADButton");
        RunUntil(() => SceneHelper.HOME == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name && !ScenesController.Instance.IsSceneLoading, 3f);
        // The reward stays at 5 and is not doubled.
        Assert.Equal(5, Reg.RewardsForSnakeTry);
        AssertNoErrors();
    }

    [Fact]
    public void SnakePauseDialogStopsAndResumesTheRunOrGoesHome()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        NewSnakeBlock block = Block("");
        Tap("Snake/PauseButton");
        Assert.IsType<SnakePauseDialog>(CurrentDialog);
        // While the pause dialog is open, the block does not move.
        float y = block.myRectTransform.anchoredPosition.y;
        Run(0.5f);
        Assert.Equal(y, block.myRectTransform.anchoredPosition.y);
        Tap("ResumeButton");
        Run(0.1f);
        // After resuming, the block scrolls down again.
        Assert.True(block.myRectTransform.anchoredPosition.y < y);
        // Back opens the pause dialog again, and its Home button goes back to Home.
        Back();
        Assert.IsType<SnakePauseDialog>(CurrentDialog);
        Tap("HomeButton");
        RunUntil(() => ScenesController.Instance.GetSceneController() is HomeController && !ScenesController.Instance.IsSceneLoading, 3f);
        AssertNoErrors();
    }

    [Fact]
    public void SnakeFinishDialogVideoRestartsALostLevel()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        // The middle lane's blank barrier costs three units, and the scroll waits while they go.
        NewSnakeBlock blank = Block("");
        RunUntil(() => Snake.Length < 4, 3f);
        float y = blank.myRectTransform.anchoredPosition.y;
        Run(0.1f);
        // The barrier's position is unchanged after 0.1 s, so the scroll has stopped.
        Assert.Equal(y, blank.myRectTransform.anchoredPosition.y);
        RunUntil(() => Snake.Length == 1, 1f);
        // The last unit goes into DOG beside it: the run is lost.
        Steer(367);
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 2f);
        Assert.Equal(0, Snake.Length);
        Assert.Equal("Give Up", DialogText("GiveUpButton/Text"));
        // The level index is zero-based: index 0 is the level shown as "Level: 1".
        Assert.Equal(0, SnakeLevelController.Instance.GetCurrentNormalLevel());
        // The video restarts the same level with a length of 4 and no words.
        Tap("WatchADButton");
        RunUntil(() => CurrentDialog == null, 2f);
        Assert.Equal("Level: 1", SnakeText("LevelText"));
        Assert.Equal(4, Snake.Length);
        Assert.Equal("Words: 0", SnakeText("ScoreText"));
        AssertNoErrors();
    }

    [Fact]
    public void SnakeGuideDialogFromTheMainGamesTryOpensTheMode()
    {
        // The progress record is saved before boot so the game loads it.
        CPlayerPrefs.SetString("level_progress_record", "26,26");
        PlayerPrefs.Save();
        Boot();
        // Both flags are set before the main scene opens, so that scene shows the snake's try
        // guide.
        Reg.curTriedModeNum = 1;
        LevelController.Instance.IsNewLevelUnlocked = true;
        SceneHelper.GotoMainScene();
        RunUntil(() => CurrentDialog is SnakeGuideDialog, 5f);
        // The stored try level is 26, one of the try levels that MiscLevelController allows.
        Assert.Equal(26, CPlayerPrefs.GetInt("TRIED_MODE_LEVEL"));
        Tap("GoButton");
        RunUntil(() => NewSnakeController.Instance != null && !ScenesController.Instance.IsSceneLoading, 3f);
        Assert.True(Reg.isInTryMode);
        Assert.True(GameObject.Find("Snake/ChallengeTargetMask") != null);
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 10f);
        // The next challenge named, 46, is the try level after 26.
        Assert.Equal("Next challenge at level 46", DialogText("SubTitleBg/Text"));
        // Giving up a try started from the main game returns to the main scene, not Home.
        Tap("GiveUpButton");
        RunUntil(() => ScenesController.Instance.GetSceneController() is MainController && !ScenesController.Instance.IsSceneLoading, 3f);
        AssertNoErrors();
    }

    [Fact]
    public void SnakeSteersByDragWithinTheBoardAndItsBodyFollows()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        Input.mousePosition = new Vector3(500, 300);
        Input.SetMouseButton(0, true);
        GameHost.Frame();
        Input.mousePosition = new Vector3(300, 300);
        Run(0.3f);
        // Dragging 200 units left moves the head to x = -200 within 0.3 s.
        Assert.Equal(-200f, Snake.myRectTransform.anchoredPosition.x, 2);
        // Along the left edge, where the only block is the answer CAT, which costs no length.
        Input.mousePosition = new Vector3(-2000, 300);
        Run(0.3f);
        // A far drag stops the head at the board's edge, x = -510.
        Assert.Equal(-510f, Snake.myRectTransform.anchoredPosition.x, 2);
        Input.SetMouseButton(0, false);
        Run(0.5f);
        // An exact type match leaves out instances of subclasses, so only the body parts are
        // counted.
        Vector2[] bodies = Object.FindObjectsOfType<MonoPoolObject>().Where(b => b.GetType() == typeof(MonoPoolObject)).Select(b => b.myRectTransform.anchoredPosition).ToArray();
        Assert.Equal(3, bodies.Length);
        // One body part sits 36 units below the head.
        Assert.Contains(Snake.myRectTransform.anchoredPosition - new Vector2(0, 36), bodies);
        AssertNoErrors();
    }

    [Fact]
    public void SnakeCollisionRules()
    {
        Boot();
        Enter(() => SceneHelper.GotoSnakeScene());
        // The DOG block is found before steering, so the test can watch its text shrink.
        NewSnakeBlock dog = Block("DOG");
        Steer(367);
        RunUntil(() => Snake.Length == 5, 2f);
        // A word barrier takes one unit a letter, again only after 0.2 s while the snake stays in it.
        RunUntil(() => Snake.Length == 4, 2f);
        // Each unit taken removes one letter from the end of the word: DOG, then DO, then D.
        Assert.Equal("DO", dog.GetComponentInChildren<Text>().text);
        // After 0.15 s no further unit has gone; by 0.25 s the next one has.
        Run(0.15f);
        Assert.Equal(4, Snake.Length);
        Run(0.1f);
        Assert.Equal(3, Snake.Length);
        Assert.Equal("D", dog.GetComponentInChildren<Text>().text);
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 5f);
        // This run ends with 0 diamonds.
        Assert.Equal("+ 0", DialogText("GotDiamond/Text"));
        AssertNoErrors();
    }

    [Fact]
    public void SnakeLevelProgressionRules()
    {
        Boot();
        var levels = SnakeLevelController.Instance;
        // From level index 0 the controller moves to index 1.
        Assert.True(levels.TryGotoNextNormalLevel());
        Assert.Equal(1, levels.GetCurrentNormalLevel());
        // After the last level file the level stays.
        Assert.False(levels.TryGotoNextNormalLevel());
        Assert.Equal(1, levels.GetCurrentNormalLevel());
        // A negative stored level is read back as 0.
        CPlayerPrefs.SetInt("snake_normal_level", -3);
        Assert.Equal(0, levels.GetCurrentNormalLevel());
        AssertNoErrors();
    }
}
