/*
 * Plays the daily challenge and the timed mode through the running engine, as a player would. Each
 * test boots from a save holding a classic level, taps buttons by their object paths and forms
 * words by moving the mouse over letter boxes one frame at a time. Controllers are reached through
 * their singletons, and private fields such as the timed score or the daily reward info are read
 * by reflection. Scene changes are awaited by polling the active scene name and the loading flag.
 * Timed-mode checks read the clock from the progress scrollbar and pick playable words from the
 * level's answer lists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Activities.DailyChallenge;
using Activities.TimeLimited;

// The daily challenge and the timed mode, played from the start by swiping the pan through Input.
public class DailyTimedTests : GameTest
{
    /// <summary>
    /// Reads an instance field, public or private, by exact name. A wrong name makes GetField give
    /// null, so the GetValue call throws, and a wrong T fails the cast.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
    }

    // Boots with the classic progress at a level ordinal.
    void BootAt(int level)
    {
        // Both ordinals of the progress record are set to the same level. It is written before
        // Boot so the game reads it when it starts.
        CPlayerPrefs.SetString("level_progress_record", level + "," + level);
        Boot();
    }

    static void WaitForScene(string scene)
    {
        // Waits at most 10 seconds for the named scene to be active and done loading, then runs
        // one more second of frames before the caller asserts.
        RunUntil(() => SceneManager.GetActiveScene().name == scene && !ScenesController.Instance.IsSceneLoading, 10f);
        Run(1f);
    }

    // Presses on the letters that spell the word, a frame each, and releases.
    static void Swipe<T>(OperatingZone<T> pan, string word) where T : AnswerInfo
    {
        // Positions are looked up by the box's index in letterBoxes, so letterPositions and
        // letterBoxes must stay parallel. The button is held down over each letter for one frame,
        // in the order the word spells them.
        foreach (LetterBox box in pan.GetLetterBoxesWithWord(word))
        {
            Input.mousePosition = pan.letterPositions[pan.letterBoxes.IndexOf(box)];
            Input.SetMouseButton(0, true);
            GameHost.Frame();
        }
        // The release frame ends the swipe. Several tests then Run a second or more before they
        // assert on score or dialogs.
        Input.SetMouseButton(0, false);
        GameHost.Frame();
    }

    #region Daily challenge
    /// <summary>
    /// Level 6 is the first at which the daily button opens the daily scene instead of a lock tip,
    /// as the first daily test shows.
    /// </summary>
    void EnterDaily(int level = 6)
    {
        BootAt(level);
        Tap("Home/DailyButton");
        WaitForScene(SceneHelper.DAILY_CHALLENGE);
    }

    /// <summary>
    /// Evaluated on each use, so right after a win it already gives the next daily level.
    /// </summary>
    static CrossLevelInfo DailyLevel { get { return DailyController.Instance.GetAvailableLevelInfo(); } }

    static bool Shown(string word) { return DailyChallengeWordRegion.instance.FindWordAnswer(word).IsShown; }

    /// <summary>
    /// Reads RewardsController's private in-memory reward info, which is separate from the file
    /// saved as /dailyreward.dat.
    /// </summary>
    static DailyChallengeRewardInfo RewardInfo { get { return Field<DailyChallengeRewardInfo>(RewardsController.Instance, "dailyChallengeRewardInfo"); } }

    /// <summary>
    /// At level 5 the tap only shows the lock tip and Home stays active. From level 6 the daily
    /// scene opens on level 10001, whose letters sort to ENOST, with a start time within the last
    /// minute and the swipe guide up.
    /// </summary>
    [Fact]
    public void DailyButtonShowsItsLockTipThenOpensTheDailyLevel()
    {
        BootAt(5);
        Tap("Home/DailyButton");
        Assert.Equal("Daily Puzzle unlocks at Level 6", TipController.instance.tipContainer.GetComponentInChildren<Text>().text);
        Assert.Equal(SceneHelper.HOME, SceneManager.GetActiveScene().name);

        EnterDaily();
        Assert.IsType<DailyChallengeController>(ScenesController.Instance.GetSceneController());
        Assert.Equal("10001", DailyLevel.id);
        // The letters are joined and then sorted character by character, so the check holds
        // whatever order the pan deals them in.
        Assert.Equal("ENOST", string.Concat(string.Concat(DailyChallengePan.instance.letterBoxes.Select(b => b.Letter)).OrderBy(c => c)));
        Assert.Equal(0, RewardInfo.currentGame);
        Assert.True(RewardInfo.startTime > DateTime.Now.AddMinutes(-1));
        Assert.True(GuideController.instance.IsShowing(Guide.GuideType.SwipeToFormAWord));
        AssertNoErrors();
    }

    /// <summary>
    /// Of the four swipes, only NOTES and ONES are checked as revealed, and the saved progress
    /// string is compared exactly. Boot reuses the same save folder, so the second start reads that
    /// progress back and shows those answers and not STONE or TONES.
    /// </summary>
    [Fact]
    public void SwipedAnswersSurviveARestart()
    {
        EnterDaily();
        Swipe(DailyChallengePan.instance, "NOTES");
        Swipe(DailyChallengePan.instance, "ONES");
        Swipe(DailyChallengePan.instance, "NOTE");
        Swipe(DailyChallengePan.instance, "SNOE");
        Assert.True(Shown("NOTES") && Shown("ONES") && !Shown("STONE"));
        Assert.Equal("A,10001", CPlayerPrefs.GetString("daily_challenge_progress_record"));

        Boot();
        Tap("Home/DailyButton");
        WaitForScene(SceneHelper.DAILY_CHALLENGE);
        Assert.True(Shown("NOTES") && Shown("ONES") && !Shown("STONE") && !Shown("TONES"));
        AssertNoErrors();
    }

    /// <summary>
    /// Every answer key of the daily level is swiped. The clear dialog then appears with the guide
    /// gone, and Continue leads to the reward dialog paying 80 coins. The saved reward file records
    /// one win in a row and one challenge, and the next level is 10002 with no progress.
    /// </summary>
    [Fact]
    public void WinSavesTheStreakShowsBothDialogsAndTheNextPuzzleWaitsForItsCountdown()
    {
        EnterDaily();
        int balance = CurrencyController.GetBalance();
        DailyLevel.answerInfos.Keys.ToList().ForEach(w => Swipe(DailyChallengePan.instance, w));
        Run(3f);
        Assert.IsType<DailyClearDialog>(CurrentDialog);
        Assert.False(GuideController.instance.IsShowing(Guide.GuideType.SwipeToFormAWord));
        Assert.True(CurrentDialog.transform.Find("ContinueButton").gameObject.activeSelf);
        TapIn("ContinueButton");
        Run(2f);
        Assert.IsType<DailyRewardDialog>(CurrentDialog);
        Assert.Equal(balance + 80, CurrencyController.GetBalance());
        var saved = CacheUtil<DailyChallengeRewardInfo>.Load("/dailyreward.dat");
        Assert.Equal(1, saved.continuousReward);
        Assert.Equal(1, saved.challengeCount);
        Assert.Equal("10002", DailyLevel.id);
        Assert.Null(DailyController.Instance.GetLevelProgress());

        TapIn("BgImage/BackButton");
        WaitForScene(SceneHelper.HOME);
        Run(1f);
        Text title = GameObject.Find("Home/DailyButton").transform.Find("titleText").GetComponent<Text>();
        // The next puzzle comes 12 hours after the win. A few seconds have passed, so the home
        // button's countdown reads 11:59.
        Assert.StartsWith("11:59", title.text);
        // While the countdown runs, the daily button shows the reward dialog on Home instead of
        // opening the level, and the 80 coins are not paid again.
        Tap("Home/DailyButton");
        Run(1f);
        Assert.IsType<DailyRewardDialog>(CurrentDialog);
        Assert.Equal(SceneHelper.HOME, SceneManager.GetActiveScene().name);
        Assert.Equal(balance + 80, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    /// <summary>
    /// Finishing the level-5 classic level by swiping every answer raises progress to 6. That
    /// brings up the daily guide dialog, and its Go button opens daily level 10001.
    /// </summary>
    [Fact]
    public void GuideDialogShowsOnTheLevelAfterTheUnlockAndGoOpensTheDailyLevel()
    {
        BootAt(5);
        Tap("Home/PlayButton");
        WaitForScene(SceneHelper.MAIN);
        LevelController.Instance.GetCurrentLevelInfo().answerInfos.Keys.ToList().ForEach(w => Swipe(Pan.instance, w));
        Run(3f);
        TapIn("ContinueButton");
        Run(3f);
        Assert.IsType<DailyChallengeGuideDialog>(CurrentDialog);
        TapIn("BgImage/GoButton");
        WaitForScene(SceneHelper.DAILY_CHALLENGE);
        Assert.Equal("10001", DailyLevel.id);
        AssertNoErrors();
    }

    /// <summary>
    /// The ordinal keeps counting while the id wraps. Count 9 gives ordinal 10010 and id 10010, but
    /// count 16 gives ordinal 10017 and id 10003.
    /// </summary>
    [Theory]
    [InlineData(9, "10010")]
    [InlineData(16, "10003")]
    public void DailyLevelFollowsTheChallengeCountInChaptersOfSevenAndWraps(int count, string id)
    {
        Boot();
        DailyController.Instance.SetDailyChallengeCount(count);
        Assert.Equal(id, DailyLevel.id);
        Assert.Equal(count + 10001, DailyController.Instance.GetAvailableLevelOrdinal());
    }

    /// <summary>
    /// Writes the reward info file and a level-6 progress record without booting, so the next Boot
    /// reads both. A second call overwrites the first.
    /// </summary>
    static void BootWithReward(DailyChallengeRewardInfo info)
    {
        CacheUtil<DailyChallengeRewardInfo>.Save(info, "/dailyreward.dat");
        CPlayerPrefs.SetString("level_progress_record", "6,6");
    }

    /// <summary>
    /// The game was won 3 hours ago, so the 12-hour countdown leaves 9 hours. This is checked in
    /// seconds, with a minute's slack.
    /// </summary>
    [Fact]
    public void CountdownRunsTwelveHoursFromAWinAndAnUnwonStartCountsAfterTwelveHours()
    {
        BootWithReward(new DailyChallengeRewardInfo { challengeCount = 2, lastWinTime = DateTime.Now.AddHours(-3) });
        Boot();
        Assert.False(RewardsController.Instance.IsActive());
        Assert.InRange(RewardsController.Instance.GetRemainingTime(), 9 * 3600 - 60, 9 * 3600);

        // The game was started 13 hours ago and won 14 hours ago. The reward is active with no
        // time left, the count moves from 2 to 3, and the level becomes 10004, which is 10001 plus
        // the count.
        BootWithReward(new DailyChallengeRewardInfo { challengeCount = 2, currentGame = 2, startTime = DateTime.Now.AddHours(-13), lastWinTime = DateTime.Now.AddHours(-14) });
        Boot();
        Assert.True(RewardsController.Instance.IsActive());
        Assert.Equal(0f, RewardsController.Instance.GetRemainingTime());
        Assert.Equal(3, DailyController.Instance.GetChallengeCount());
        Assert.Equal("10004", DailyLevel.id);
    }
    #endregion

    #region Timed mode
    static TimeLimitedLevelController Timed { get { return TimeLimitedLevelController.Instance; } }

    static string Letters { get { return string.Concat(TimeLimitedPan.instance.letterBoxes.Select(b => b.Letter)); } }

    static int Score { get { return Field<int>(Timed, "score"); } }

    /// <summary>
    /// The timer bar's size, clamped to 0..1 by Scrollbar, times ten gives seconds, so a full bar
    /// reads 10.
    /// </summary>
    static float Clock { get { return Timed.timeProgress.scrollerBar.size * 10f; } }

    // A listed word the dealt letters spell: one using every letter, or a shorter one (null if none).
    static string WordOf(bool perfect)
    {
        // Returns the first word in the two answer lists that has at least 3 letters, is no longer
        // than the dealt letters and needs each letter no more times than it is dealt. When
        // perfect is set, the word's length must equal the dealt count; otherwise it must be
        // shorter. With ALPY dealt, PLAY would fit perfect and PAY a shorter word.
        string letters = Letters;
        return OthersLevelController.Instance.FilterAnswers(null).Keys.Concat(OthersLevelController.Instance.FilterOthersAnswers(null).Keys)
            .FirstOrDefault(w => (w.Length == letters.Length) == perfect && w.Length >= 3 && w.Length <= letters.Length
                && w.GroupBy(c => c).All(g => letters.Count(c => c == g.Key) >= g.Count()));
    }

    // From the more-modes list on Home, or from the classic level's timed button.
    void EnterTimed(bool fromMain = false)
    {
        // The timed mode unlocks at level 11, as its lock tip says.
        BootAt(11);
        if (fromMain)
        {
            Tap("Home/PlayButton");
            WaitForScene(SceneHelper.MAIN);
            Tap("Main/TimeLimitedButton");
        }
        else
        {
            Tap("Home/MoreButton");
            Run(0.5f);
            // The more-modes dialog gets half a second to open. The Time entry's button is invoked
            // directly because the entry is found by its mode, not by a path.
            CurrentDialog.GetComponentsInChildren<HomeButtonItem>().First(x => x.EntryInfo.Type == PlayMode.Time).GetComponent<Button>().onClick.Invoke();
        }
        WaitForScene(SceneHelper.TIME_LIMITED);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TimedRunFromTheModeListOrTheMainButtonStartsItsClockWithTheFirstWord(bool fromMain)
    {
        // The first letters are ALPY, and the clock stays stopped until the first word. PLAY then
        // scores 72, starts the clock unpaused and deals four different letters.
        EnterTimed(fromMain);
        Assert.Equal("ALPY", string.Concat(Letters.OrderBy(c => c)));
        Assert.False(Timed.timeProgress.IsRunning());
        Assert.True(GuideController.instance.IsShowing(Guide.GuideType.SwipeToFormAWord));
        Swipe(TimeLimitedPan.instance, "PLAY");
        Run(1.5f);
        Assert.Equal(72, Score);
        Assert.Equal("72", Timed.scoreText.amountLabel.text);
        Assert.True(Timed.timeProgress.IsRunning() && !Timed.timeProgress.IsPaused());
        Assert.Equal(4, Letters.Length);
        Assert.NotEqual("ALPY", string.Concat(Letters.OrderBy(c => c)));
        AssertNoErrors();
    }

    /// <summary>
    /// PAY scores 24. A shorter word then adds its CalculateScore and half a second per letter. A
    /// word using every letter adds double the score and a full second per letter, for three
    /// correct words in all.
    /// </summary>
    [Fact]
    public void EachWordAddsItsScoreAndSecondsAndAWordOfEveryLetterDoubles()
    {
        EnterTimed();
        Swipe(TimeLimitedPan.instance, "PAY");
        Run(1.5f);
        Assert.Equal(24, Score);
        Run(6f);
        // A few letter sets (LOAN) spell no shorter word; passing deals others.
        for (int passes = 0; WordOf(false) == null; passes++)
        {
            // Gives up after five passes instead of passing forever.
            Assert.True(passes < 5, "no shorter word dealt");
            Tap("TimeLimited/PassButton");
        }
        float before = Clock;
        string word = WordOf(false);
        Swipe(TimeLimitedPan.instance, word);
        Assert.Equal(24 + TimeLimitedLetter.CalculateScore(word), Score);
        // The clock is read only once it is no longer paused after the word.
        RunUntil(() => !Timed.timeProgress.IsPaused(), 2f);
        // With word.Length / 30 added back, the change must be within 0.05 of half the length. For
        // a 3-letter word, Clock - before + 0.1 must lie in 1.45..1.55.
        Assert.InRange(Clock - before + word.Length / 30f, word.Length * 0.5f - 0.05f, word.Length * 0.5f + 0.05f);
        Run(3f);
        before = Clock;
        int score = Score;
        word = WordOf(true);
        Swipe(TimeLimitedPan.instance, word);
        Assert.Equal(score + 2 * TimeLimitedLetter.CalculateScore(word), Score);
        RunUntil(() => !Timed.timeProgress.IsPaused(), 2f);
        Assert.InRange(Clock - before + word.Length / 30f, word.Length - 0.05f, word.Length + 0.05f);
        Assert.Equal(3, Field<int>(Timed, "numCorrectWords"));
        AssertNoErrors();
    }

    /// <summary>
    /// After PLAY the balance is set to exactly 20. The first pass takes all of it and deals
    /// different letters. The second pass, with 0 coins, opens the shop and leaves the letters and
    /// the score of 72 unchanged.
    /// </summary>
    [Fact]
    public void PassCostsTwentyCoinsAndDealsNewLettersElseOpensTheShop()
    {
        EnterTimed();
        Swipe(TimeLimitedPan.instance, "PLAY");
        Run(1.5f);
        string letters = string.Concat(Letters.OrderBy(c => c));
        // ChangeBalanceBy takes a difference, so adding 20 minus the balance lands on 20 whatever
        // the starting balance.
        CurrencyController.ChangeBalanceBy(20 - CurrencyController.GetBalance());
        Tap("TimeLimited/PassButton");
        Run(1f);
        Assert.Equal(0, CurrencyController.GetBalance());
        Assert.NotEqual(letters, string.Concat(Letters.OrderBy(c => c)));
        letters = Letters;
        Tap("TimeLimited/PassButton");
        Run(1f);
        Assert.IsType<ShopDialog>(CurrentDialog);
        Assert.Equal(letters, Letters);
        Assert.Equal(72, Score);
        AssertNoErrors();
    }

    /// <summary>
    /// Twelve seconds after PLAY the clock has run out and the second-chance dialog shows. If it is
    /// ignored, the run ends 6 seconds later. The coin option costs 30 and the video nothing, and
    /// either refills the clock to 10 seconds; the next timeout then ends the run without a second
    /// offer.
    /// </summary>
    [Theory]
    [InlineData("DiamondButton")]
    [InlineData("WatchVideoButton")]
    [InlineData(null)]
    public void FirstTimeoutOffersTheSecondChanceByVideoOrCoinsElseTheRunEnds(string button)
    {
        EnterTimed();
        Swipe(TimeLimitedPan.instance, "PLAY");
        int balance = CurrencyController.GetBalance();
        Run(12f);
        Assert.IsType<SecondChanceDialog>(CurrentDialog);
        if (button == null)
        {
            Run(6f);
            Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
            return;
        }
        TapIn("BgImage/" + button);
        Run(1f);
        Assert.Null(CurrentDialog);
        Assert.Equal(balance - (button == "DiamondButton" ? 30 : 0), CurrencyController.GetBalance());
        Assert.Equal(10f, Clock);
        Swipe(TimeLimitedPan.instance, WordOf(true));
        Run(14f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        // Searches only the log after the first second-chance entry, so a repeated offer would be
        // found there.
        Assert.DoesNotContain("dialog SecondChanceDialog", GameHost.Log.Skip(GameHost.Log.IndexOf("dialog SecondChanceDialog") + 1));
        AssertNoErrors();
    }

    /// <summary>
    /// With 29 coins, one short of the 30 the coin option costs, the dialog opens the shop and
    /// nothing is charged.
    /// </summary>
    [Fact]
    public void SecondChanceWithoutCoinsOpensTheShop()
    {
        EnterTimed();
        Swipe(TimeLimitedPan.instance, "PLAY");
        CurrencyController.ChangeBalanceBy(29 - CurrencyController.GetBalance());
        Run(12f);
        TapIn("BgImage/DiamondButton");
        Assert.IsType<ShopDialog>(CurrentDialog);
        Assert.Equal(29, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    /// <summary>
    /// The run ends after PLAY and a full-letter word. The end pays a tenth of the score by integer
    /// division (a score of 155 would pay 15), the video button shows twice that, and watching pays
    /// a second tenth. The bests are saved, and restarting clears the score without paying again.
    /// </summary>
    [Fact]
    public void RunEndGrantsATenthOfTheScoreOnceAndAgainAfterTheVideoAndKeepsTheBests()
    {
        EnterTimed();
        Swipe(TimeLimitedPan.instance, "PLAY");
        Run(1.5f);
        Swipe(TimeLimitedPan.instance, WordOf(true));
        Run(1.5f);
        int score = Score, balance = CurrencyController.GetBalance();
        Run(20f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Assert.Equal(balance + score / 10, CurrencyController.GetBalance());
        Assert.Equal((score / 10 * 2).ToString(), CurrentDialog.transform.Find("Panel/RewardWatchAd/Num").GetComponent<Text>().text);
        Assert.Equal(score, CPlayerPrefs.GetInt("best_score", 0));
        Assert.Equal(2, CPlayerPrefs.GetInt("best_correct_words", 0));
        // best_cost_time is only checked to lie between 10 and 30.
        Assert.InRange(CPlayerPrefs.GetInt("best_cost_time", 0), 10, 30);
        TapIn("Panel/RewardWatchAd");
        Run(1f);
        Assert.Equal(balance + score / 10 * 2, CurrencyController.GetBalance());
        TapIn("Panel/RewardRestart");
        Run(1f);
        Assert.Null(CurrentDialog);
        Assert.Equal(0, Score);
        Assert.Equal(balance + score / 10 * 2, CurrencyController.GetBalance());
        AssertNoErrors();
    }

    /// <summary>
    /// The dialog is shown directly with a given score. A score of 1500 pays 120 instead of a tenth
    /// (150). A score of 9 pays 0, since 9 / 10 is 0, which also hides the video button.
    /// </summary>
    [Theory]
    [InlineData(1500, 120)]
    [InlineData(9, 0)]
    public void RunRewardIsCappedAndNoneForAScoreUnderTen(int score, int reward)
    {
        EnterTimed();
        int balance = CurrencyController.GetBalance();
        DialogController.Instance.ShowDialog(Dialog.DialogType.TimeLimitedRewardDialog, DialogShow.REPLACE_CURRENT, new TimeLimitedRewardDialogParam { from = "time_mode", score = score });
        Run(1f);
        Assert.Equal(balance + reward, CurrencyController.GetBalance());
        Assert.Equal(reward > 0, CurrentDialog.transform.Find("Panel/RewardWatchAd").gameObject.activeSelf);
    }
    #endregion
}
