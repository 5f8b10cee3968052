/*
 * Drives classic levels as a player does and checks the state the game keeps. Play boots, may move
 * the saved level ordinal, taps Home's play button and waits in WaitForScene until the main scene
 * is active and done loading. Swipe then puts Input's mouse over each wanted pan letter with the
 * button held, one frame per letter, and releases. Assertions read LevelController,
 * CurrencyController, the level records, the letter cells under WordRegion and the dialog on
 * screen. Because Play boots each time, a second Play inside one test shows what a restart keeps.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Classic levels: play from Home, hints, shuffle, clears, skips, the level list, the dictionary and
// the word collection, swiping the pan through Input as a player does.
public class ClassicTests : GameTest
{
    /// <summary>
    /// Read through Instance on every use rather than kept in a field of its own.
    /// </summary>
    static LevelController Levels { get { return LevelController.Instance; } }

    // Boots, optionally moves the progress to a level ordinal, and opens it with Home's play button.
    void Play(int ordinal = 0)
    {
        Boot();
        // The default 0 leaves the saved progress alone; a positive ordinal overwrites it before
        // Home is tapped, so the play button opens that level.
        if (ordinal > 0) Levels.SetCurrentLevelOrdinal(ordinal);
        Tap("Home/PlayButton");
        // The tap only starts the scene change, so the wait is needed before touching Pan or
        // WordRegion.
        WaitForScene(SceneHelper.MAIN);
    }

    static void WaitForScene(string scene)
    {
        // Both checks are needed: SceneManager sets the active name before the scene's builder
        // runs, so the name can match while ScenesController still reports a load in progress.
        RunUntil(() => SceneManager.GetActiveScene().name == scene && !ScenesController.Instance.IsSceneLoading, 10f);
        // One more second of frames after the scene is ready, so what it starts on entry has run
        // before the test acts.
        Run(1f);
    }

    // Presses on the pan's letters that spell the word, a frame each, and releases.
    static void Swipe(string word)
    {
        // Indexes of boxes already taken, so a word that repeats a letter presses two different
        // boxes.
        var used = new List<int>();
        foreach (char ch in word)
        {
            // Picks the first free box showing the letter. With pan boxes A, C, T, swiping TA
            // presses box 2 and then box 0. First throws if no free box has the letter, which
            // fails the test.
            int slot = Enumerable.Range(0, Pan.instance.letterBoxes.Count).First(i => !used.Contains(i) && Pan.instance.letterBoxes[i].Letter == ch.ToString());
            used.Add(slot);
            Input.mousePosition = Pan.instance.letterPositions[slot];
            Input.SetMouseButton(0, true);
            // One frame per letter with the button held, so the game sees the pointer resting over
            // each letter in turn.
            GameHost.Frame();
        }
        // Input records a release for the next frame count, so GetMouseButtonUp is true only
        // during the frame run just after, which is where the word is submitted.
        Input.SetMouseButton(0, false);
        GameHost.Frame();
    }

    static List<string> Answers() { return Levels.GetCurrentLevelInfo().answerInfos.Keys.ToList(); }

    /// <summary>
    /// Swipes every answer of the current level in the answer table's key order, then runs 2.5
    /// seconds so the clear sequence can play out.
    /// </summary>
    static void Solve() { Answers().ForEach(Swipe); Run(2.5f); }

    static bool Shown(string word) { return WordRegion.instance.FindWordAnswer(word).IsShown; }

    /// <summary>
    /// Letters in box order. Sorting the result compares only which letters are present; comparing
    /// it unsorted checks their order after a shuffle or a restart.
    /// </summary>
    static string PanLetters() { return string.Concat(Pan.instance.letterBoxes.Select(b => b.Letter)); }

    [Fact]
    public void PlayAnswerExtraWordMissThenClearAndNextLevel()
    {
        Play();
        // Sorted, because the order of the letters on the pan need not match any fixed order.
        Assert.Equal("ACT", string.Concat(PanLetters().OrderBy(c => c)));
        Swipe("CAT");
        Assert.True(Shown("CAT") && !Shown("ACT"));
        // One found answer is enough for progress to be written to the save folder and the record
        // pref.
        Assert.True(File.Exists(Path.Combine(saveFolder, "nprogress.dat")));
        Assert.Equal("1,1", CPlayerPrefs.GetString("level_progress_record"));
        Assert.Equal(2, Levels.GetLevelProgress().Length);
        // AT is not an answer of this level, so it counts as an unleashed extra word, while TA
        // counts as a miss in the record of ordinal 1.
        Swipe("AT");
        Assert.Equal(new[] { "AT" }, Levels.GetCurrentLevelUnleashedExtraWords());
        Swipe("TA");
        Assert.Equal(1, LevelRecordController.Instance.levelRecordDataFormat.levelRecords.Single(x => x.levelOrdinal == 1).misses);
        Swipe("ACT");
        // Finding the last answer drops the saved in-level progress at once, before the clear
        // dialog shows.
        Assert.Null(Levels.GetLevelProgress());
        Run(2.5f);
        Assert.IsType<LevelClearDialog>(CurrentDialog);
        Run(1f);
        TapIn("ContinueButton");
        Run(2f);
        Assert.Equal(2, Levels.GetCurrentLevelOrdinal());
        Assert.Equal("DGO", string.Concat(PanLetters().OrderBy(c => c)));
        Assert.Equal("2,2", CPlayerPrefs.GetString("level_progress_record"));
        AssertNoErrors();
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        Play();
        Swipe("CAT");
        // The pan order is taken before the second Play reboots, to show that the order is
        // restored along with the found word.
        string order = PanLetters();
        Play();
        Assert.True(Shown("CAT") && !Shown("ACT"));
        Assert.Equal(order, PanLetters());
        AssertNoErrors();
    }

    [Fact]
    public void TheSwipeGuideShownAgainForItsWordWhileItWaitsToStartGoesOn()
    {
        Play();
        GameObject hand = Object.FindObjectOfType<SwipeToFormAWord>().hand.gameObject;
        // A swipe hides the guide and its end shows it anew; a hint shows it again for the same word
        // while it waits to start.
        Swipe("T");
        Assert.False(hand.activeSelf);
        Tap("Main/HintButton");
        Run(0.5f);
        Assert.True(hand.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void HintRevealsALetterForItsDiamondsAndOpensTheShopWhenShort()
    {
        Play();
        int balance = CurrencyController.GetBalance();
        Tap("Main/HintButton");
        Run(2f);
        // A hint costs 60. Forcing the balance to 59, one short, makes the second tap open the
        // shop and leaves the balance untouched.
        Assert.Equal(balance - 60, CurrencyController.GetBalance());
        Assert.Equal(1, WordRegion.instance.FindWordAnswer("ACT").letterCells.Count(c => c.GetShowType() == ShowType.Hint));
        // Sets the balance to exactly 59: from 200, for example, the change is -200 + 59 = -141.
        CurrencyController.ChangeBalanceBy(-CurrencyController.GetBalance() + 59);
        Tap("Main/HintButton");
        Run(1f);
        Assert.Equal(59, CurrencyController.GetBalance());
        Assert.IsType<ShopDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void ShuffleMovesTheLettersAndKeepsTheOrder()
    {
        Play();
        string before = PanLetters();
        Tap("Main/ShuffleButton");
        Run(1f);
        string after = PanLetters();
        Assert.NotEqual(before, after);
        // Rebooting after the shuffle shows that the new order was saved.
        Play();
        Assert.Equal(after, PanLetters());
        AssertNoErrors();
    }

    /// <summary>
    /// i is the letter's index within the word; the cast holds for the cells these levels lay out.
    /// </summary>
    static LetterCell Cell(string word, int i) { return (LetterCell)WordRegion.instance.FindWordAnswer(word).letterCells[i]; }

    [Fact]
    public void NormalLevelsLayRowsWithBonusLettersAndStars()
    {
        Play(3);
        foreach (string word in Answers())
        {
            var cells = Enumerable.Range(0, word.Length).Select(i => Cell(word, i).myRectTransform.anchoredPosition).ToList();
            // Each answer sits on one row: all of its cells share a y, and x rises strictly from
            // each cell to the next.
            Assert.True(cells.All(p => p.y == cells[0].y) && cells.Zip(cells.Skip(1), (a, b) => b.x > a.x).All(x => x));
        }
        // In level 3's TEA only the middle letter carries a star.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => Cell("TEA", i).starImage.gameObject.activeSelf));
        Play(8);
        // In level 8 NOTE's third letter starts as a placeholder cell, yet the word itself is not
        // shown.
        Assert.Equal(ShowType.Placeholder, Cell("NOTE", 2).GetShowType());
        Assert.False(Shown("NOTE"));
        AssertNoErrors();
    }

    [Fact]
    public void CrossLevelsShareTheCellsWhereAnswersCross()
    {
        Play(18);
        // Same checks object identity: crossing answers use one cell object, not two cells that
        // happen to sit at the same spot.
        Assert.Same(Cell("PART", 0), Cell("PAT", 0));
        Assert.Same(Cell("PART", 3), Cell("TRAP", 0));
        // PAT's first and third cells share an x, so PAT runs down a column.
        Assert.Equal(Cell("PAT", 0).myRectTransform.anchoredPosition.x, Cell("PAT", 2).myRectTransform.anchoredPosition.x);
        Swipe("PART");
        // Solving PART fills the cell it shares with PAT, but PAT is still not counted as shown.
        Assert.Equal(ShowType.Answer, Cell("PAT", 0).GetShowType());
        Assert.False(Shown("PAT"));
        AssertNoErrors();
    }

    [Fact]
    public void ACleanEvenChapterEndsWithABonusCrossLevel()
    {
        Play(14);
        Solve();
        Run(1f);
        // The clear dialog's offer is turned down so that play goes straight on to the next level.
        TapIn("NoThanks");
        Run(2f);
        Assert.Equal(15, Levels.GetCurrentLevelOrdinal());
        Assert.True(Levels.GetCurrentLevelInfo().IsCrossLevel);
        Assert.Same(Cell("SPORT", 1), Cell("PORT", 0));
        Solve();
        // Solving the bonus cross level brings the skip dialog, as clearing level 15 does in
        // SkipSpendsDiamondsAndJumpsAhead.
        Assert.IsType<SkipLevelDialog>(CurrentDialog);
        AssertNoErrors();
    }

    // The shipped config's sale opens on the first launch when play unlocks its level.
    [Fact]
    public void UnlockingLevelFiveOpensTheShippedSale()
    {
        Play(4);
        Solve();
        Run(1f);
        TapIn("NoThanks");
        Run(2f);
        // IsType returns the dialog already cast, so its title can be read in the same line.
        Assert.Equal("Limited Sale", Assert.IsType<LimitedSaleDialog>(CurrentDialog).titleText.text);
        AssertNoErrors();
    }

    [Fact]
    public void ComplimentsPayTheirDiamonds()
    {
        Play(3);
        int balance = CurrencyController.GetBalance();
        Swipe("TEA");
        Swipe("EAT");
        Run(1.5f);
        // TEA and then EAT, found one after the other, raise the balance by exactly one diamond.
        Assert.Equal(balance + 1, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    [Fact]
    public void HangmanPaysOnSuccessAndAgainAtTheChapterClear()
    {
        Play(5);
        Assert.True(WordRegion.instance.hangman.gameObject.activeSelf);
        int balance = CurrencyController.GetBalance();
        Solve();
        Assert.Equal(HangmanStatus.Success, WordRegion.instance.hangman.Status);
        Assert.IsType<ChapterClearDialog>(CurrentDialog);
        Assert.True(CurrentDialog.transform.Find("HangmanBonus").gameObject.activeSelf);
        Assert.Equal(balance + 1 + 2 + 1 + 2, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    [Fact]
    public void ChapterClearMovesToTheNextChapterAndTheLastGoesHome()
    {
        Play(5);
        Solve();
        Assert.IsType<ChapterClearDialog>(CurrentDialog);
        Assert.Equal("Chapter 1 Clear", CurrentDialog.transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal(Levels.GetAnswersInChapter(1).Count, CurrentDialog.GetComponentsInChildren<WordCollectionItem>().Length);
        TapIn("ContinueButton");
        Run(2f);
        // Level 5 is the last of chapter 1, so Continue leads to chapter 2, level 1, which is
        // ordinal 6.
        Assert.Equal(new[] { 2, 1, 6 }, new[] { Levels.GetCurrentChapter(), Levels.GetCurrentLevel(), Levels.GetCurrentLevelOrdinal() });
        // 101 is the last level, as NextLevelCrossesChaptersAndAReplayKeepsTheUnlockedLevel
        // checks, so Continue leads Home and the ordinal stays at 101.
        Play(101);
        Solve();
        TapIn("ContinueButton");
        WaitForScene(SceneHelper.HOME);
        Assert.Equal(101, Levels.GetCurrentLevelOrdinal());
        AssertNoErrors();
    }

    [Fact]
    public void ExtraWordBonusIsCollectedAtTheThreshold()
    {
        Play(11);
        // Nine extra words are added directly, so TAME, an extra word here, makes ten and reaches
        // the threshold that the dialog shows as 10/10.
        for (int i = 0; i < 9; i++) Levels.AddExtraWord("W" + i, 1, 1);
        Vector3 start = WordRegion.instance.extraWordStar.transform.position;
        Swipe("TAME");
        Run(0.1f);
        // A tenth of a second after the swipe, the first effect on the effect layer is still at
        // the star's starting position.
        Assert.Equal(start, GameObject.Find("Main/EffectLayer").transform.GetChild(0).position);
        Run(2f);
        Assert.True(GameObject.Find("Main/BonusButton/Star") != null);
        int balance = CurrencyController.GetBalance();
        Tap("Main/BonusButton");
        Assert.IsType<ExtraWordBonusDialog>(CurrentDialog);
        Assert.Equal("10/10", CurrentDialog.transform.Find("MainPanel/Count").GetComponent<Text>().text);
        TapIn("MainPanel/CollectButton");
        Run(2f);
        Assert.Equal(balance + 25, CurrencyController.GetBalance());
        Assert.Equal(0, Levels.GetAllUnreceivedExtraWordsCount());
        // Collecting pays 25, empties the unreceived count and raises the threshold from 10 to 15.
        Assert.Equal(15, Levels.GetExtraWordThresHold());
        AssertNoErrors();
    }

    [Fact]
    public void SkipSpendsDiamondsAndJumpsAhead()
    {
        Play(15);
        Solve();
        Assert.IsType<SkipLevelDialog>(CurrentDialog);
        int balance = CurrencyController.GetBalance();
        TapIn("Panel/SkipButton");
        // The skip charges its 50 at the moment of the tap, before the jump animation plays.
        Assert.Equal(balance - 50, CurrencyController.GetBalance());
        Assert.IsType<JumpLevelAnimDialog>(CurrentDialog);
        Run(6f);
        // Six seconds let the jump animation finish; it lands on ordinal 41, whose pan letters are
        // then checked.
        Assert.Equal(41, Levels.GetCurrentLevelOrdinal());
        Assert.Equal("ACENO", string.Concat(PanLetters().OrderBy(c => c)));
        AssertNoErrors();
    }

    static Button LevelButton(int ordinal)
    {
        // Finds the button through its label text "Level N", whose parent holds the Button. First
        // throws if no such label exists.
        return Object.FindObjectsOfType<Text>().First(t => t.text == "Level " + ordinal).transform.parent.GetComponent<Button>();
    }

    [Fact]
    public void LevelListShowsProgressAndOpensUnlockedLevels()
    {
        Play(100);
        Tap("Main/PauseButton");
        TapIn("BgImage/ChaptersButton");
        WaitForScene(SceneHelper.LEVEL_LIST);
        var chapters = Object.FindObjectsOfType<ChapterItem>().Where(x => x.itemData != null).ToDictionary(x => x.itemData.chapter);
        Assert.Equal(7, chapters.Count);
        Assert.True(chapters[1].starLightImage.gameObject.activeSelf && chapters[6].starLightImage.gameObject.activeSelf);
        Assert.Equal("19/21", chapters[7].progressText.text);
        // The mask is shown only on locked levels: level 99 lies within progress 100, while 101
        // lies beyond it.
        Assert.False(LevelButton(99).transform.Find("MaskImage").gameObject.activeSelf);
        Assert.True(LevelButton(101).transform.Find("MaskImage").gameObject.activeSelf);
        LevelButton(101).onClick.Invoke();
        // One frame lets the locked tip appear before its text is read.
        GameHost.Frame();
        Assert.Equal("Level locked.", Object.FindObjectsOfType<Text>().Single(t => t.transform.parent.name.StartsWith("LevelTip")).text);
        LevelButton(99).onClick.Invoke();
        WaitForScene(SceneHelper.MAIN);
        Assert.Equal(99, Levels.GetCurrentLevelOrdinal());
        Assert.Equal("ACEILMT", string.Concat(PanLetters().OrderBy(c => c)));
        AssertNoErrors();
    }

    [Fact]
    public void DictionaryShowsTheFoundWordsDefinitions()
    {
        Play();
        // The dictionary button appears only once a word has been found.
        Assert.True(GameObject.Find("Main/DictionaryButton") == null);
        Swipe("CAT");
        Tap("Main/DictionaryButton");
        Assert.IsType<DictionaryDialog>(CurrentDialog);
        Assert.Equal("CAT", CurrentDialog.transform.Find("MainPanel/Content/Word").GetComponent<Text>().text);
        Assert.Equal("a small furry pet that purrs", CurrentDialog.transform.Find("MainPanel/Content/Definition").GetComponent<Text>().text);
        AssertNoErrors();
    }

    [Fact]
    public void WordCollectionShowsWordsByStateAndGoesToTheCurrentLevel()
    {
        Play();
        Swipe("CAT");
        Swipe("TAC");
        Solve();
        // Booting again lands on Home, where the word collection button lives.
        Boot();
        Tap("Home/WordCollectButton");
        Assert.IsType<WordCollectionDialog>(CurrentDialog);
        Assert.Equal("You have collected 2/350 words", CurrentDialog.transform.Find("Desc").GetComponent<Text>().text);
        var items = Object.FindObjectsOfType<WordCollectionItem>().ToDictionary(x => x.transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(new[] { "Known", "Unskilled", "Locked" }, new[] { "CAT", "ACT", "3" }.Select(w => items[w].GetComponent<Image>().sprite.name));
        items["CAT"].GetComponent<Button>().onClick.Invoke();
        GameHost.Frame();
        TapIn("MainPanel/CloseButton");
        Run(0.5f);
        Assert.IsType<WordCollectionDialog>(CurrentDialog);
        TapIn("GotoButton");
        WaitForScene(SceneHelper.MAIN);
        // The go button opens level 2, since Solve cleared level 1.
        Assert.Equal(2, Levels.GetCurrentLevelOrdinal());
        AssertNoErrors();
    }

    [Fact]
    public void LevelClearPaysItsBonusForAWatchedVideo()
    {
        Play(3);
        Solve();
        Run(1f);
        int balance = CurrencyController.GetBalance();
        TapIn("WatchButton");
        Run(3f);
        // A watched video pays 25 on top of the clear and the game then moves on to level 4.
        Assert.Equal(balance + 25, CurrencyController.GetBalance());
        Assert.Equal(4, Levels.GetCurrentLevelOrdinal());
        AssertNoErrors();
    }

    static LevelRecordDataFormat.RecordItem Record(int ordinal)
    {
        return LevelRecordController.Instance.levelRecordDataFormat.levelRecords.Single(x => x.levelOrdinal == ordinal);
    }

    [Fact]
    public void FoundWordsAgainAndSingleLettersCostNothing()
    {
        Play();
        new[] { "CAT", "CAT", "AT", "AT", "C" }.ToList().ForEach(Swipe);
        // Five swipes give no miss and four operations: repeats of found words and the single
        // letter C are not counted as misses.
        Assert.Equal(new[] { 0, 4 }, new[] { Record(1).misses, Record(1).numOfOperations });
        Assert.Equal(1, Levels.GetAllUnleashedExtraWordsCount());
        AssertNoErrors();
    }

    [Fact]
    public void TheFreeHintOfLevelFourCostsNothing()
    {
        Play(4);
        int balance = CurrencyController.GetBalance();
        Assert.True(GameObject.Find("Main/HintButton/Free") != null);
        Tap("Main/HintButton");
        Run(2f);
        Assert.Equal(balance, CurrencyController.GetBalance());
        Assert.Equal(1, Answers().Sum(w => WordRegion.instance.FindWordAnswer(w).letterCells.Count(c => c.GetShowType() == ShowType.Hint)));
        // After the free hint is used, the button's cost label shows the normal 60 again.
        Assert.Equal("60", GameObject.Find("Main/HintButton/Cost/Label").GetComponent<Text>().text);
        AssertNoErrors();
    }

    [Fact]
    public void NextLevelCrossesChaptersAndAReplayKeepsTheUnlockedLevel()
    {
        Boot();
        Levels.SetCurrentLevelOrdinal(5);
        Levels.GotoNextLevel(0);
        // From ordinal 5 the next level is chapter 2, level 1, ordinal 6, which also becomes the
        // unlocked ordinal, so a new level counts as unlocked.
        Assert.Equal(new[] { 2, 1, 6, 6 }, new[] { Levels.GetCurrentChapter(), Levels.GetCurrentLevel(), Levels.GetCurrentLevelOrdinal(), Levels.GetUnlockedLevelOrdinal() });
        Assert.True(Levels.IsNewLevelUnlocked);
        Levels.SetCurrentLevelOrdinal(3);
        Levels.GotoNextLevel(0);
        // Replaying from 3 moves on to 4 but leaves the unlocked ordinal at 6, so no new unlock is
        // reported.
        Assert.Equal(new[] { 4, 6 }, new[] { Levels.GetCurrentLevelOrdinal(), Levels.GetUnlockedLevelOrdinal() });
        Assert.False(Levels.IsNewLevelUnlocked);
        Levels.SetCurrentLevelOrdinal(101);
        Levels.GotoNextLevel(0);
        // On the last level GotoNextLevel keeps the ordinal at 101.
        Assert.Equal(101, Levels.GetCurrentLevelOrdinal());
        Assert.True(Levels.IsLastLevel());
    }

    [Fact]
    public void MissesInTheRangeLoseTheSkip()
    {
        Play(15);
        new[] { "NOS", "SNO", "WNO", "OSN" }.ToList().ForEach(Swipe);
        Solve();
        // After these swipes, level 15 ends with the chapter clear dialog, where a clean run gives
        // the skip dialog.
        Assert.IsType<ChapterClearDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void ASkipWithoutTheDiamondsOpensTheShop()
    {
        Play(15);
        Solve();
        // Sets the balance to 10, below the 50 a skip costs, so the tap opens the shop, charges
        // nothing and leaves the level at 16.
        CurrencyController.ChangeBalanceBy(10 - CurrencyController.GetBalance());
        TapIn("Panel/SkipButton");
        Assert.IsType<ShopDialog>(CurrentDialog);
        Assert.Equal(new[] { 10, 16 }, new[] { CurrencyController.GetBalance(), Levels.GetCurrentLevelOrdinal() });
        AssertNoErrors();
    }
}
