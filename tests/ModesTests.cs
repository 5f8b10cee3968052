/*
 * Enters and plays the other modes through the running engine. The ModeTest base restores Reg's
 * static try-mode fields before and after each test. It also opens the more-modes dialog to pick
 * an entry, waits for scenes, and reads texts and heart alphas. Find-word rounds are played with
 * Pick and picture-association drags with Drop and SolveLenovo, both calling the same button and
 * pointer handlers the UI does. Each round's answers are read from the controller's private
 * levelInfo by reflection, so the tests play whatever level the game deals. The derived classes
 * cover entry locking and listing, server config, notifications and the try-mode queue, then
 * scoring, lives, timers, the continue and result dialogs, and try mode for each mode.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Entering the other modes (more-modes entries, the mode list, try mode), find-word and picture
// association, with the continue and result dialogs they end in.
public abstract class ModeTest : GameTest
{
    // Reg's try-mode state lives for the process; each test starts and leaves it as a fresh one has it.
    protected ModeTest() { ResetTries(); }

    /// <summary>
    /// Try-mode state is restored before the base class resets the engine and deletes the save
    /// folder, so the next test in the process starts from the same values.
    /// </summary>
    public override void Dispose()
    {
        ResetTries();
        base.Dispose();
    }

    static void ResetTries()
    {
        // These are static fields, which survive Boot and Launch. Setting them here gives each
        // test the values a new process starts with.
        Reg.isInTryMode = false;
        Reg.triedModeNum = Reg.curTriedModeNum = Reg.lastTriedModeNum = 0;
        // The try-mode queue. The keyword test shows 6 being taken from its front when a mode is
        // picked.
        Reg.modeArr = new[] { 6, 5, 1, 2, 3, 4 };
    }

    /// <summary>
    /// Reads any instance field, public or private, by name, and throws if the name is missing.
    /// </summary>
    protected static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    /// <summary>
    /// Writes the classic progress before Boot, so each mode entry is locked or unlocked by this
    /// level.
    /// </summary>
    protected void BootAt(int level)
    {
        CPlayerPrefs.SetString("level_progress_record", level + "," + level);
        Boot();
    }

    protected static HomeButtonItem Entry(PlayMode mode)
    {
        // Opens the more-modes dialog unless it is already on top. Returns that mode's button
        // item, or null when the list has no such entry.
        if (!(CurrentDialog is MoreModesDialog dialog) || dialog == null) { Tap("Home/MoreButton"); Run(0.5f); }
        return CurrentDialog.GetComponentsInChildren<HomeButtonItem>().FirstOrDefault(x => x.EntryInfo.Type == mode);
    }

    protected static void WaitForScene(string scene)
    {
        // Waits up to 5 seconds for the scene to be active and done loading, with no extra second
        // of frames afterwards.
        RunUntil(() => SceneManager.GetActiveScene().name == scene && !ScenesController.Instance.IsSceneLoading, 5f);
    }

    /// <summary>
    /// The default level 46 is past Find Words' unlock at 41. The entry's button is invoked
    /// directly, and then the scene is awaited.
    /// </summary>
    protected void Enter(PlayMode mode, string scene, int level = 46)
    {
        BootAt(level);
        Entry(mode).GetComponent<Button>().onClick.Invoke();
        WaitForScene(scene);
    }

    /// <summary>
    /// Throws if no live object has that path or the object has no Text.
    /// </summary>
    protected static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    /// <summary>
    /// Gives the alpha of Heart0 to Heart2: 1 for a life still held and 0.4 for a lost one. Losses
    /// show from Heart2 first, giving { 1, 1, 0.4 } after one.
    /// </summary>
    protected static float[] Hearts(string scene)
    {
        return Enumerable.Range(0, 3).Select(i => GameObject.Find(scene + "/Hearts/Heart" + i).GetComponent<Image>().color.a).ToArray();
    }

    // One find-word round answered right or wrong through its buttons, then its mark played out.
    protected static void Pick(bool right)
    {
        // A type-1 round is a yes/no question; the other type offers four choices.
        var level = Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo");
        if (level.type == 1)
        {
            // The asked word is the first word between '>' and '<' in the message, lowercased to
            // match the answer list. For example, if that word is in right and right is false, No
            // is tapped.
            string asked = Regex.Match(Text("FindWord/Message"), ">(\\w+)<").Groups[1].Value.ToLower();
            Tap(level.answers.right.Contains(asked) == right ? "FindWord/YesOrNo/Yes" : "FindWord/YesOrNo/No");
        }
        else
        {
            // Taps the choices whose membership in the right answers equals right: two of them for
            // a right pick, one wrong one otherwise. ToList fixes the indices before the first
            // tap.
            foreach (int i in Enumerable.Range(0, 4).Where(i => level.answers.right.Contains(Text("FindWord/Choices/Choice" + i + "/Text").ToLower()) == right).Take(right ? 2 : 1).ToList())
                Tap("FindWord/Choices/Choice" + i);
        }
        // Lets the round's mark play out before the next round is read.
        Run(1.5f);
    }

    // One drag in the picture-association zone, from the named piece to the answer frame or nowhere.
    protected static void Drop(string image, bool onAnswer = true)
    {
        // Only pieces directly under the zone count, so pieces already dropped on the answer frame
        // are skipped. The drag is a press on the piece, a frame with the mouse at the origin,
        // then a release over the answer frame or over nothing.
        var zone = Object.FindObjectOfType<PieceOperatingZone>();
        var piece = zone.GetComponentsInChildren<PieceImage>().First(p => p.PieceData.image == image && p.transform.parent == zone.transform);
        zone.OnPointerDown(Pointer(piece.gameObject));
        Input.mousePosition = new Vector3(0, 0, 0);
        GameHost.Frame();
        zone.OnPointerUp(Pointer(onAnswer ? GameObject.Find("Lenovo/Zone/Answer") : null));
        GameHost.Frame();
    }

    /// <summary>
    /// Builds event data whose raycast target is the given object, or null for a drop on nothing.
    /// No event system is passed.
    /// </summary>
    static PointerEventData Pointer(GameObject target)
    {
        return new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };
    }

    protected static void SolveLenovo(bool right = true)
    {
        // A right solve drops every answer image in turn. A wrong solve drops the first draggable
        // piece (unDrag 0) that is not an answer, and First throws if there is none.
        var level = Field<LenovoLevelConfig>(Object.FindObjectOfType<PieceOperatingZone>(), "levelInfo");
        if (right) foreach (var answer in level.answers) Drop(answer.image);
        else Drop(level.pieces.First(p => p.unDrag == 0 && !level.answers.Any(a => a.image == p.image)).image);
        Run(1.5f);
    }
}

public class EnterModeTests : ModeTest
{
    [Fact]
    public void EntryIsLockedUntilItsLevelThenOpensItsMode()
    {
        // At level 40 the Find entry, one of eight, is masked with its unlock text, and tapping it
        // leaves Home active. From level 41 the entry opens the mode.
        BootAt(40);
        HomeButtonItem find = Entry(PlayMode.Find);
        Assert.Equal(8, CurrentDialog.GetComponentsInChildren<HomeButtonItem>().Length);
        Assert.True(find.transform.Find("LockMask").gameObject.activeSelf);
        Assert.Equal("Find Words unlocks at Level 41", find.transform.Find("LockText").GetComponent<Text>().text);
        Assert.Equal("find", find.GetComponent<Image>().sprite.name);
        find.GetComponent<Button>().onClick.Invoke();
        Run(1f);
        Assert.Equal(SceneHelper.HOME, SceneManager.GetActiveScene().name);
        Tap("MoreModesClose");
        Assert.True(CurrentDialog == null);

        Enter(PlayMode.Find, SceneHelper.FIND_MODE, 41);
        // Enter boots again, and the log is compared whole, from the Launch scene to FindWord.
        Assert.Equal(new[] { "scene Launch", "scene Home", "dialog MoreGameModesDialog", "scene FindWord" }, GameHost.Log);
        AssertNoErrors();
    }

    // The mini-games' pause button asks whether to leave the game.
    [Theory]
    [InlineData(PlayMode.Mole, SceneHelper.MOLE)]
    [InlineData(PlayMode.NailIt, SceneHelper.NAIL_IT)]
    [InlineData(PlayMode.Find, SceneHelper.FIND_MODE)]
    [InlineData(PlayMode.Lenovo, SceneHelper.LENOVO)]
    [InlineData(PlayMode.Emoji, SceneHelper.PIC2WORD)]
    public void PauseAsksWhetherToQuitTheGame(PlayMode mode, string scene)
    {
        // One second in, each mini-game's pause button opens the quit dialog.
        Enter(mode, scene);
        Run(1f);
        Tap(scene + "/PauseButton");
        Assert.IsType<QuitGameDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void LockedEntriesShowTheirLockTextAndTheTimeEntryATip()
    {
        // At level 5 both the daily button, through its private lockText, and the Time entry are
        // locked. Tapping the Time entry shows a level-11 tip and keeps Home active.
        BootAt(5);
        Assert.Equal("Daily Puzzle unlocks at Level 6", Field<Text>(GameObject.Find("Home/DailyButton").GetComponent<PlayModeItem>(), "lockText").text);
        Entry(PlayMode.Time).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Time Limited unlocks at Level 11", Field<GameObject>(TipController.instance, "tip").GetComponentInChildren<Text>().text);
        Assert.Equal(SceneHelper.HOME, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GotoOnALiveModeReloadsItInPlace()
    {
        // After one solved picture the score is 10. Asking for the same mode again resets it to 0
        // and adds no log line, so no scene load is logged.
        Enter(PlayMode.Lenovo, SceneHelper.LENOVO);
        SolveLenovo();
        Assert.Equal("10", Text("Lenovo/ScoreText"));
        int lines = GameHost.Log.Count;
        MonoSingleton<OthersLevelController>.Instance.GotoLenovoModeScene();
        Run(0.5f);
        Assert.Equal("0", Text("Lenovo/ScoreText"));
        Assert.Equal(lines, GameHost.Log.Count);
        AssertNoErrors();
    }

    [Fact]
    public void ServerConfigIsCachedAndListsTheModesOnTheNextStart()
    {
        // The config sent as a message is cached to pmr.dat. The next Launch builds the list from
        // that cache, with Lenovo and Find in that order and no entry for the daily item.
        Boot();
        GameObject.Find("GameMaster(Clone)").SendMessage("OnHomeConfigRefreshCallback",
            "{\"content\": [{\"type\": \"lenovo\", \"unlock_level\": 1}, {\"type\": \"find\", \"unlock_level\": 1}, {\"type\": \"daily\"}]}");
        Assert.True(File.Exists(Path.Combine(saveFolder, "pmr.dat")));
        Launch();
        WaitForScene(SceneHelper.HOME);
        Tap("Home/MoreButton");
        Run(0.5f);
        Assert.Equal(new[] { PlayMode.Lenovo, PlayMode.Find }, CurrentDialog.GetComponentsInChildren<HomeButtonItem>().Select(x => x.EntryInfo.Type));
    }

    [Fact]
    public void NotificationStartsTheModeInTryMode()
    {
        // The handlers are registered after Launch but before any frame runs. The start-up check
        // then sees a notification asking for mode 6, which opens find-word in try mode.
        Launch();
        const string notes = "com.word.puzzle.game.connect.notification.UserNotificationManager";
        AndroidDevice.Handle(notes, "isFromNotification", a => true);
        AndroidDevice.Handle(notes, "shouldStartNewMode", a => 6);
        WaitForScene(SceneHelper.FIND_MODE);
        Assert.True(Reg.isInTryMode);
        Assert.Equal("0/100", Text("FindWord/TryModeScoreText"));
        Assert.True(GameObject.Find("FindWord/ChallengeTargetMask").activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void KeywordPicksTheFirstTryModeAndLaterTriesTakeTheQueue()
    {
        // The keyword takes mode 6 out of the queue and makes Find the third available entry. With
        // triedModeNum set to 1, the next update takes 5 from the front of the queue.
        Boot();
        GameObject.Find("GameMaster(Clone)").SendMessage("OnKeywordCallback", "find");
        Assert.Equal(6, Reg.curTriedModeNum);
        Assert.Equal(new[] { 5, 1, 2, 3, 4 }, Reg.modeArr);
        Assert.Equal(PlayMode.Find, PlayModeController.Instance.GetAvailableInfos()[2].Type);
        Reg.triedModeNum = 1;
        PlayModeController.Instance.updateTryPlayMode();
        Assert.Equal(5, Reg.curTriedModeNum);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Reg.modeArr);
        // With 1 to 4 left in the queue and 3 as the last tried mode, twenty updates never pick 3
        // and stay within 1, 2, 4, 5 and 6.
        Reg.triedModeNum = 6;
        Reg.lastTriedModeNum = 3;
        for (int i = 0; i < 20; i++)
        {
            PlayModeController.Instance.updateTryPlayMode();
            Assert.Contains(Reg.curTriedModeNum, new[] { 1, 2, 4, 5, 6 });
        }
    }
}

public class FindWordTests : ModeTest
{
    [Fact]
    public void RoundAsksItsQuestionScoresARightPickAndTakesALifeForAWrongOne()
    {
        // The picture shows the level's image, the yes/no buttons exist only for type 1, and the
        // message begins with the matching question. A right pick scores 10; a wrong one leaves
        // the score and dims the last heart.
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        var level = Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo");
        Assert.Equal(level.image, GameObject.Find("FindWord/Picture").GetComponent<Image>().sprite.name);
        Assert.Equal(level.type == 1, GameObject.Find("FindWord/YesOrNo") != null);
        Assert.Contains(level.type == 1 ? "Is there a picture of" : "Select two words", Text("FindWord/Message"));
        Pick(true);
        Assert.Equal("10", Text("FindWord/ScoreText"));
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("FindWord"));
        Pick(false);
        Assert.Equal("10", Text("FindWord/ScoreText"));
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("FindWord"));
        AssertNoErrors();
    }

    [Fact]
    public void GameOverOffersAVideoContinueThenTheResultWithItsCoinsOnce()
    {
        // One right pick and then three wrong ones end the game in the continue offer with a score
        // of 10. Continuing restores three hearts and keeps the score. The next three wrong picks,
        // with the offer declined, lead to the result dialog. It pays 1 coin for the score of 10,
        // one more for the video and nothing on restart, and it keeps 10 as the best.
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        Pick(true);
        for (int i = 0; i < 3; i++) Pick(false);
        RunUntil(() => CurrentDialog is ModeContinueDialog, 2f);
        Assert.Equal("10", Text("ModeContinueDialog(Clone)/Panel/Score"));
        Tap("ModeContinue");
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("FindWord"));
        Assert.Equal("10", Text("FindWord/ScoreText"));

        for (int i = 0; i < 3; i++) Pick(false);
        RunUntil(() => CurrentDialog is ModeContinueDialog, 2f);
        int balance = CurrencyController.GetBalance();
        Tap("ModeNoThanks");
        Run(2f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Assert.Equal("10", Text("TimeLimitedRewardDialog(Clone)/Panel/Score"));
        Assert.Equal(balance + 1, CurrencyController.GetBalance());
        Tap("RewardWatchAd");
        Run(1f);
        Assert.Equal(balance + 2, CurrencyController.GetBalance());
        Tap("RewardRestart");
        Run(0.5f);
        Assert.Equal(balance + 2, CurrencyController.GetBalance());
        Assert.Equal("0", Text("FindWord/ScoreText"));
        Assert.Equal("10", Text("FindWord/BestScoreText"));
        AssertNoErrors();
    }

    [Fact]
    public void StoredContinueFlagGoesStraightToTheResult()
    {
        // With this flag stored before boot, the continue offer is skipped and the result dialog
        // opens.
        CPlayerPrefs.SetBool("is_emoji_show_continue", true);
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        for (int i = 0; i < 3; i++) Pick(false);
        RunUntil(() => CurrentDialog != null, 2f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Tap("RewardBack");
        WaitForScene(SceneHelper.HOME);
    }

    [Fact]
    public void RoundsAreTimedFromTheSecondOnAndATimeoutCostsALife()
    {
        // The first round has no timer: 20 seconds pass with all hearts kept. Rounds 2 to 4 get 14
        // seconds each and round 5 gets 12.
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        var timer = GameObject.Find("FindWord/Timer").GetComponent<FrameTimer>();
        Run(20f);
        Assert.False(timer.IsRunning);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("FindWord"));
        for (int round = 2; round <= 5; round++)
        {
            Pick(true);
            Assert.True(timer.IsRunning);
            Assert.Equal(round < 5 ? 14f : 12f, Field<float>(FindWordController.Instance, "duration"));
        }
        // After 11 more seconds no life is lost yet. 1.5 seconds later, the 12-second timer has
        // taken one.
        Run(11f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("FindWord"));
        Run(1.5f);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("FindWord"));
        Assert.Equal(12f, Field<float>(FindWordController.Instance, "duration"));
        AssertNoErrors();
    }

    [Fact]
    public void ChoiceRoundEndsOnTheSecondRightWordOrTheFirstWrongOne()
    {
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        // Yes/no rounds are answered right until a choice round comes, giving up after 20.
        for (int picks = 0; Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo").type == 1; picks++)
        {
            Assert.True(picks < 20, "no choice round");
            Pick(true);
        }
        var level = Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo");
        var words = Enumerable.Range(0, 4).Select(i => Text("FindWord/Choices/Choice" + i + "/Text").ToLower()).ToList();
        Assert.Equal(2, words.Count(level.answers.right.Contains));
        int first = words.FindIndex(level.answers.right.Contains), wrong = words.FindIndex(w => !level.answers.right.Contains(w));
        string score = Text("FindWord/ScoreText");
        // Tapping one right word twice shows its answer picture and leaves the round open with the
        // score unchanged. A wrong word then costs a life.
        Tap("FindWord/Choices/Choice" + first);
        Tap("FindWord/Choices/Choice" + first);
        var picture = GameObject.Find("FindWord/Picture").transform.GetChild(0).GetComponent<Image>();
        Assert.Equal(level.answers.answerImages.First(a => a.name == words[first]).image, picture.sprite.name);
        Run(1.5f);
        Assert.Equal(score, Text("FindWord/ScoreText"));
        Tap("FindWord/Choices/Choice" + wrong);
        Run(1.5f);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("FindWord"));
        AssertNoErrors();
    }

    [Fact]
    public void AnAnswerTappedTwiceCountsOnce()
    {
        // A wrong yes/no answer tapped twice takes only one life.
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        for (int picks = 0; Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo").type != 1; picks++)
        {
            Assert.True(picks < 20, "no yes or no round");
            Pick(true);
        }
        string asked = Regex.Match(Text("FindWord/Message"), ">(\\w+)<").Groups[1].Value.ToLower();
        string wrong = Field<FindLevelData.FindWordsLevel>(FindWordController.Instance, "levelInfo").answers.right.Contains(asked) ? "FindWord/YesOrNo/No" : "FindWord/YesOrNo/Yes";
        Tap(wrong);
        Tap(wrong);
        Run(1.5f);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("FindWord"));
        AssertNoErrors();
    }

    [Fact]
    public void TryModeIsWonByTenRightAnswersAndLostWithTheLives()
    {
        // Set before Enter. The second Enter reboots, but Reg's static flag keeps try mode on. Ten
        // right answers reach 100/100 and a successful finish dialog; losing all three lives gives
        // a failed one.
        Reg.isInTryMode = true;
        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        for (int i = 0; i < 10; i++) Pick(true);
        Assert.Equal("100/100", Text("FindWord/TryModeScoreText"));
        var finish = Assert.IsType<SnakeFinishDialog>(CurrentDialog);
        Assert.True(((SnakeFinishDialogParam)finish.dialogParam).isTrySucceed);

        Enter(PlayMode.Find, SceneHelper.FIND_MODE);
        for (int i = 0; i < 3; i++) Pick(false);
        RunUntil(() => CurrentDialog is SnakeFinishDialog, 2f);
        Assert.False(((SnakeFinishDialogParam)CurrentDialog.dialogParam).isTrySucceed);
    }
}

public class LenovoTests : ModeTest
{
    [Fact]
    public void RoundEndsWhenEveryAnswerPieceIsOnTheFrameAndTheGuideShowsOnce()
    {
        // The first picture spells SNOWMAN. The guide hand shows, and its done flag is already
        // saved. A drop on nothing hides the hand. The snowball on the frame scores nothing yet
        // and brings up the second hand. The carrot completes the picture for 10, with both pieces
        // in the frame.
        Enter(PlayMode.Lenovo, SceneHelper.LENOVO);
        Assert.Equal("SNOWMAN", Text("Lenovo/Zone/Word"));
        Assert.True(GameObject.Find("Lenovo/GuideHand") != null);
        Assert.True(CPlayerPrefs.GetBool("done_lenovo_guide"));
        Drop("snowball", false);
        Assert.True(GameObject.Find("Lenovo/GuideHand") == null);
        Drop("snowball");
        Assert.Equal("0", Text("Lenovo/ScoreText"));
        Assert.True(GameObject.Find("Lenovo/GuideHand2") != null);
        Drop("carrot");
        Assert.Equal("10", Text("Lenovo/ScoreText"));
        Assert.Equal(2, GameObject.Find("Lenovo/Zone/Answer").transform.childCount);
        Run(1.5f);
        Assert.NotEqual("SNOWMAN", Text("Lenovo/Zone/Word"));
        // Dropping a piece that is not an answer costs a life.
        SolveLenovo(false);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("Lenovo"));

        // Reloading does not show the guide again, since its done flag was saved.
        LenovoModeController.Instance.Load();
        Run(0.5f);
        Assert.True(GameObject.Find("Lenovo/GuideHand") == null);
        AssertNoErrors();
    }

    [Fact]
    public void TimeoutsFromTheSecondRoundEndTheGameInTheContinueOffer()
    {
        // The first round has no timer, so 15 seconds pass with no loss. From the second round
        // each round gets 11.5 seconds, and one timeout takes a life. The next 24 seconds cover
        // two more timeouts, which ends the game in the continue offer; declining it shows 10 as
        // the best.
        Enter(PlayMode.Lenovo, SceneHelper.LENOVO);
        Run(15f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("Lenovo"));
        SolveLenovo();
        Assert.Equal(11.5f, Field<float>(LenovoModeController.Instance, "duration"));
        Run(11.5f);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("Lenovo"));
        Run(24f);
        RunUntil(() => CurrentDialog is ModeContinueDialog, 2f);
        Tap("ModeNoThanks");
        Run(1f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Assert.Equal("10", Text("TimeLimitedRewardDialog(Clone)/Panel/Best"));
        AssertNoErrors();
    }

    [Fact]
    public void TryModeIsWonByTenSolvedPictures()
    {
        // Ten solved pictures fill the try score to 100/100 and end in a successful finish dialog.
        Reg.isInTryMode = true;
        Enter(PlayMode.Lenovo, SceneHelper.LENOVO);
        for (int i = 0; i < 10; i++) SolveLenovo();
        Assert.Equal("100/100", Text("Lenovo/TryModeScoreText"));
        Assert.True(((SnakeFinishDialogParam)Assert.IsType<SnakeFinishDialog>(CurrentDialog).dialogParam).isTrySucceed);
    }
}
