/*
 * Drives the whac-a-mole, nail-it and tooth modes through the shared GameTest harness: each test
 * boots to Home, enters a mode through OthersLevelController, then steps the engine with simulated
 * clicks, taps, tilts and dialog buttons before checking labels, heart alphas, coin balance and
 * stored best scores. The `entered` flag links Enter to Dispose, so only tests that entered a mode
 * dispose the scene controller. Heart alpha reads 1 for a full heart and 0.4 for a lost one. The
 * last test skips the boot and drives MiscLevelController alone. It maps each drawn level back to
 * its index in the shipped level file by the level's joined words.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Whac-a-mole, nail-it and tooth: each mode's play from the start to its end with coins, then the
// rules they rest on (level supply and try levels, scoring, round end).
public class MiniGameTests : GameTest
{
    /// <summary>
    /// Set only after the mode-entry call has run, so Dispose touches the scene controller only
    /// then; the level-order test never boots and leaves it false.
    /// </summary>
    bool entered;

    /// <summary>
    /// Runs before the base Dispose, while the engine is still live, because the base resets the
    /// engine loop and deletes the save folder.
    /// </summary>
    public override void Dispose()
    {
        // The modes listen on the game's static event dispatcher; leaving the mode removes them.
        if (entered) ScenesController.Instance.GetSceneController().Dispose();
        // The try flag lives on the static Reg and would otherwise carry into the next test, which
        // would then start its mode as a trial.
        Reg.isInTryMode = false;
        base.Dispose();
    }

    /// <summary>
    /// Boots to Home, asks the controller to open a mode, then waits up to 10 simulated seconds for
    /// that mode's controller to exist.
    /// </summary>
    void Enter(Action<OthersLevelController> go, Func<bool> live)
    {
        Boot();
        go(OthersLevelController.Instance);
        entered = true;
        // Both checks are needed: the mode's instance can exist while the scene load is still in
        // progress.
        RunUntil(() => live() && !ScenesController.Instance.IsSceneLoading, 10f);
    }

    static string Label(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    static float[] Hearts(string scene)
    {
        // Reads the alpha of the three heart images in order; the third heart dims first, so one
        // mistake gives {1, 1, 0.4}.
        return Enumerable.Range(0, 3).Select(i => GameObject.Find(scene + "/Hearts/Heart" + i).GetComponent<Image>().color.a).ToArray();
    }

    /// <summary>
    /// Calls the click handler directly with an event whose EventSystem is null, so no raycast
    /// decides the target; the cast throws if the component does not handle clicks. The frame
    /// afterwards lets the reaction happen.
    /// </summary>
    static void Click(Component item)
    {
        ((IPointerClickHandler)item).OnPointerClick(new PointerEventData(null));
        GameHost.Frame();
    }

    // The run has ended: "no thanks" on the continue offer leads to the reward, score / 10 coins.
    static void DeclineAndCollect(int coinsWon)
    {
        Assert.IsType<ModeContinueDialog>(CurrentDialog);
        // The balance is read before the tap so that the check after it sees only the coins from
        // this reward.
        int coins = CurrencyController.GetBalance();
        TapIn("Panel/ModeNoThanks");
        // Half a second lets the continue offer close and the reward dialog open.
        Run(0.5f);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        Assert.Equal(coins + coinsWon, CurrencyController.GetBalance());
    }

    /// <summary>
    /// FindObjectsOfType gives no set order; sorting by name keeps index 3 on the same hole across
    /// calls.
    /// </summary>
    static Mole[] Moles() { return UnityEngine.Object.FindObjectsOfType<Mole>().OrderBy(m => m.name).ToArray(); }

    /// <summary>
    /// With the default true it picks a mole whose word is not the answer, which is the right
    /// whack; with false it picks a correctly spelled word, which is the wrong whack. First throws
    /// when no mole fits.
    /// </summary>
    static Mole MoleToWhack(bool misspelled = true) { return Moles().First(m => m.AnswerInfo.IsAnswer != misspelled); }

    void EnterMole()
    {
        Enter(o => o.GotoMoleScene(), () => WhacAMoleController.Instance != null);
        // The 0.7 s wait lets the moles rise before the test clicks them.
        Run(0.7f);
    }

    [Fact]
    public void MolesRiseWithWordsARightWhackScoresAWrongOneCostsAHeartAndTheRunEndsWithCoins()
    {
        EnterMole();
        Assert.All(Moles(), m => Assert.Equal(340f, ((RectTransform)m.transform.Find("avatarImage")).sizeDelta.y));
        Assert.All(Moles(), m => Assert.Equal(m.AnswerInfo.Word, m.transform.Find("wordText").GetComponent<Text>().text));
        // Until the guide is done the one misspelled word is in the fourth hole.
        Assert.Single(Moles(), m => !m.AnswerInfo.IsAnswer);
        Assert.False(Moles()[3].AnswerInfo.IsAnswer);
        Click(MoleToWhack());
        Assert.Equal("10", Label("WhacAMole/Score"));
        Assert.Equal("+10", Label("WhacAMole/NumberAnim/Text"));
        // Once a round is decided by a whack, no mole takes taps until the next round.
        Assert.All(Moles(), m => Assert.False(m.IsInteractable));
        // Two seconds is enough for the "+10" pop-up to fade to alpha 0.
        Run(2f);
        Assert.Equal(0f, GameObject.Find("WhacAMole/NumberAnim").GetComponent<CanvasGroup>().alpha);
        // Whacking the correctly spelled word dims the third heart and leaves the score at 10.
        Click(MoleToWhack(false));
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("WhacAMole"));
        Assert.Equal("10", Label("WhacAMole/Score"));
        // Two rounds left to run out of time take the other hearts.
        RunUntil(() => CurrentDialog != null, 20f);
        // A score of 10 gives 1 coin.
        DeclineAndCollect(1);
        // Moles keep their best score under "best_score"; nail-it and tooth use their own keys.
        Assert.Equal(10, CPlayerPrefs.GetInt("best_score"));
        // Restart from the reward dialog resets the score to "0" and refills all three hearts.
        TapIn("Panel/RewardRestart");
        Run(1f);
        Assert.Equal("0", Label("WhacAMole/Score"));
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("WhacAMole"));
        AssertNoErrors();
    }

    [Fact]
    public void OnlyAnUndecidedMoleRoundTakesTapsAfterAPause()
    {
        EnterMole();
        // Back opens the pause dialog and ResumeButton closes it; before any whack, resuming
        // re-enables every mole.
        Back();
        TapIn("ResumeButton");
        Assert.All(Moles(), m => Assert.True(m.IsInteractable));
        Click(MoleToWhack());
        // After the round is decided, pausing and resuming must not make the moles tappable again,
        // so the wrong whack that follows changes neither hearts nor score.
        Back();
        TapIn("ResumeButton");
        Assert.All(Moles(), m => Assert.False(m.IsInteractable));
        Click(MoleToWhack(false));
        Run(1.5f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("WhacAMole"));
        Assert.Equal("10", Label("WhacAMole/Score"));
        AssertNoErrors();
    }

    [Fact]
    public void TheFirstMoleRoundIsUntimedLaterOnesTimeOutAndAVideoContinueKeepsTheScore()
    {
        EnterMole();
        // Eight seconds pass in the first round with no heart lost.
        Run(8f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("WhacAMole"));
        Click(MoleToWhack());
        // After the right whack, the 8.3 s wait is long enough for the second round to time out
        // and cost a heart.
        Run(1.5f + 6.5f + 0.3f);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("WhacAMole"));
        RunUntil(() => CurrentDialog != null, 20f);
        // The words are taken before the continue so they can be compared with the level shown
        // after it.
        string[] words = Moles().Select(m => m.AnswerInfo.Word).ToArray();
        TapIn("Panel/ModeContinue");
        Run(1f);
        Assert.True(CurrentDialog == null);
        // This stored flag records that the video continue has been used, which is why the next
        // end skips the offer.
        Assert.True(CPlayerPrefs.GetBool("is_mole_show_continue"));
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("WhacAMole"));
        Assert.Equal("10", Label("WhacAMole/Score"));
        // The same level comes back, untimed again.
        Assert.Equal(words.OrderBy(w => w), Moles().Select(m => m.AnswerInfo.Word).OrderBy(w => w));
        Run(8f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("WhacAMole"));
        // Three wrong whacks, with 1.6 s between them for the next round to come up, take all
        // three refilled hearts.
        for (int i = 0; i < 3; i++) { Click(MoleToWhack(false)); Run(1.6f); }
        // The 2 s limit checks that the end dialog follows the last lost heart almost at once.
        RunUntil(() => CurrentDialog != null, 2f);
        // A continue taken by video is offered no more: the end goes straight to the reward.
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        AssertNoErrors();
    }

    [Fact]
    public void TenWhacksWinATrialOfTheMoleMode()
    {
        // Set before entering so the mode starts as a trial.
        Reg.isInTryMode = true;
        EnterMole();
        Assert.True(GameObject.Find("WhacAMole/ChallengeTargetMask") != null);
        for (int i = 0; i < 10; i++)
        {
            // Waits for the next round's moles to be tappable before each whack.
            RunUntil(() => Moles().All(m => m.IsInteractable), 5f);
            Click(MoleToWhack());
            // Each whack adds 10 toward a target of 100: the first shows "10/100" and the tenth
            // "100/100".
            Assert.Equal((i + 1) * 10 + "/100", Label("WhacAMole/TryModeScore"));
            Run(1.6f);
        }
        // A won trial ends in the finish dialog that the snake mode also uses, with its parameter
        // marking success.
        Assert.IsType<SnakeFinishDialog>(CurrentDialog);
        Assert.True(((SnakeFinishDialogParam)CurrentDialog.dialogParam).isTrySucceed);
        AssertNoErrors();
    }

    static NailItOperatingZone[] Zones() { return UnityEngine.Object.FindObjectsOfType<NailItOperatingZone>(); }

    /// <summary>
    /// It searches every zone, including a clone that is sliding out, so only nails that take taps
    /// are eligible; First throws when none match.
    /// </summary>
    static Nail NailToHit(bool right) { return UnityEngine.Object.FindObjectsOfType<Nail>().First(n => n.IsInteractable && n.AnswerInfo.IsAnswer == right); }

    [Fact]
    public void TheRightNailScoresAWrongOneCostsTheAreaIsClonedAndDisposedAndTheRunEndsWithCoins()
    {
        Enter(o => o.GotoNailItScene(), () => NailItController.Instance != null);
        // The area is cloned to slide the last round out; the clone goes once both slides end.
        Assert.Equal(2, Zones().Length);
        // After half a second only one zone is left, and it sits at x = 0.
        Run(0.5f);
        var zone = Assert.Single(Zones());
        Assert.Equal(0f, zone.myTransform.anchoredPosition.x);
        var nails = zone.GetComponentsInChildren<Nail>();
        Assert.Equal(3, nails.Length);
        Assert.All(nails, n => Assert.True(n.IsInteractable));
        // Until the guide is done the right word is on the second nail.
        Assert.True(nails[1].AnswerInfo.IsAnswer);
        Click(NailToHit(true));
        Assert.Equal("10", Label("NailIt/Score"));
        Assert.Equal("+10", Label("NailIt/NumberAnim/Text"));
        // One second after the hit the next round's slide has cloned the zone again, and half a
        // second later the clone is gone.
        Run(1f);
        Assert.Equal(2, Zones().Length);
        Run(0.5f);
        Assert.Single(Zones());
        Click(NailToHit(false));
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("NailIt"));
        RunUntil(() => CurrentDialog != null, 20f);
        DeclineAndCollect(1);
        // Nail-it keeps its best score under its own key.
        Assert.Equal(10, CPlayerPrefs.GetInt("nail_best_score"));
        AssertNoErrors();
    }

    static RectTransform Plier { get { return (RectTransform)GameObject.Find("Tooth/Plier").transform; } }

    // Tilts the phone until the plier is over the tooth carrying the word wanted, then taps.
    static void PullTooth(bool misspelled)
    {
        // Gathers the wrong words of every level in the tooth file; a tooth counts as misspelled
        // when its text is one of them.
        var wrong = JsonUtility.FromJson<ToothLevelData.MiscLevelData>(Resources.Load<TextAsset>("Misc/tooth_levels").text).levels.SelectMany(l => l.wrong);
        // Looks only at Tooth0 to Tooth3; First throws if no tooth has the wanted kind of word.
        var tooth = Enumerable.Range(0, 4).Select(i => GameObject.Find("Tooth/Teeth/Tooth" + i).transform)
            .First(t => wrong.Contains(t.GetComponentInChildren<Text>().text) == misspelled);
        float x = ((RectTransform)tooth).anchoredPosition.x;
        // Holds a 0.3 tilt toward the tooth for at most 100 frames, until the plier is within 20
        // units; with the plier at 0 and the tooth at 240, the sign is +1 and the tilt is +0.3.
        for (int i = 0; i < 100 && Mathf.Abs(Plier.anchoredPosition.x - x) > 20; i++)
        {
            Input.acceleration = new Vector3(Math.Sign(x - Plier.anchoredPosition.x) * 0.3f, 0, 0);
            GameHost.Frame();
        }
        // The tilt is cleared so the plier stops over the tooth before the tap.
        Input.acceleration = Vector3.zero;
        Tap("Tooth/TapArea");
        // 1.1 s lets the pull finish before the next check.
        Run(1.1f);
    }

    void EnterToothPastItsGuide()
    {
        Enter(o => o.GotoToothScene(), () => ToothLevelController.Instance != null);
        // The guide shows on entry; the waits and the rightward tilt below get it past its early
        // steps, and the tilt is left held for PullTooth to replace.
        Assert.True(GameObject.Find("Tooth/Guide/Content") != null);
        Run(2f);
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Run(0.6f);
    }

    [Fact]
    public void TiltMovesThePlierATapPullsTheToothUnderItAndTheRunEndsWithCoins()
    {
        Enter(o => o.GotoToothScene(), () => ToothLevelController.Instance != null);
        // Before the tilt step of the guide neither the plier nor a tap does anything.
        Tap("Tooth/TapArea");
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Run(1f);
        Assert.Equal(0f, Plier.anchoredPosition.x);
        Run(1.6f);
        // With the same tilt still held, the plier has moved to 240 once the guide allows it.
        Assert.Equal(240f, Plier.anchoredPosition.x);
        PullTooth(true);
        Assert.Equal("10", Label("Tooth/Score"));
        Assert.Equal("+10", Label("Tooth/NumberAnim/Text"));
        // The first right pull removes the guide.
        Assert.True(GameObject.Find("Tooth/Guide/Content") == null);
        PullTooth(false);
        Assert.Equal(new[] { 1f, 1f, 0.4f }, Hearts("Tooth"));
        // Three wrong pulls use up the hearts, which ends the run with the continue offer.
        PullTooth(false);
        PullTooth(false);
        DeclineAndCollect(1);
        Assert.Equal(10, CPlayerPrefs.GetInt("tooth_best_score"));
        AssertNoErrors();
    }

    [Fact]
    public void AVideoContinueOfTheToothModeKeepsTheScoreAndRefillsTheHearts()
    {
        EnterToothPastItsGuide();
        PullTooth(true);
        for (int i = 0; i < 3; i++) PullTooth(false);
        TapIn("Panel/ModeContinue");
        Run(0.5f);
        Assert.True(CurrentDialog == null);
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts("Tooth"));
        Assert.Equal("10", Label("Tooth/Score"));
        // Once the video continue is used, losing all hearts again goes straight to the reward
        // dialog.
        for (int i = 0; i < 3; i++) PullTooth(false);
        Assert.IsType<TimeLimitedRewardDialog>(CurrentDialog);
        AssertNoErrors();
    }

    // The level files as shipped, each level keyed by its words in file order.
    static Dictionary<string, int> Keys(string file, bool easy = false)
    {
        // The nail level type is used to read every mode's file; only the level arrays and their
        // answers and wrong words are read.
        var data = JsonUtility.FromJson<NailLevelData.MiscLevelData>(Resources.Load<TextAsset>("Misc/" + file).text);
        var levels = easy ? data.easy_levels : data.levels;
        // A level's key is its answers followed by its wrong words, joined with commas, so answers
        // ["CAT"] and wrong ["KAT"] give "CAT,KAT"; two levels with the same key make ToDictionary
        // throw.
        return Enumerable.Range(0, levels.Length).ToDictionary(i => Key(levels[i].answers.Concat(levels[i].wrong)), i => i);
    }

    static string Key(IEnumerable<string> words) { return string.Join(",", words); }

    /// <summary>
    /// Runs a coroutine to its end at once, stepping into nested enumerators; any other yielded
    /// value is skipped, so nothing waits.
    /// </summary>
    static void Drain(IEnumerator e) { while (e.MoveNext()) if (e.Current is IEnumerator inner) Drain(inner); }

    // Loads a mode's levels as the mode does and gives the file index of each level drawn.
    static int[] Draw(MiscLevelController misc, IMiscLevelData data, Dictionary<string, int> keys, int count)
    {
        Drain(misc.LoadLevels(data));
        // A drawn level becomes -1 when its words, in the order GetAllAnswers gives them, match no
        // level in the file.
        return Enumerable.Range(0, count).Select(_ => { int i; return keys.TryGetValue(Key(misc.GetNextLevel().GetAllAnswers()), out i) ? i : -1; }).ToArray();
    }

    [Fact]
    public void LevelsComeInTheOrderEachModeDrawsThemAndTrialsFallOnTheirLevels()
    {
        // A bare object hosts the controller, and the same instance then loads the mole, nail and
        // tooth files in turn.
        var misc = new GameObject().AddComponent<MiscLevelController>();
        // Moles: a session is 2, 3, 5, 5 and 5 different levels from the bands of 20 of the first
        // 100; then a new session begins.
        int[] moles = Draw(misc, new MoleLevelData(), Keys("mole_levels"), 22);
        int[] bands = { 2, 3, 5, 5, 5, 2 };
        // Index / 20 gives the band, and b % 5 sends the sixth group back to band 0: draws 0–1
        // come from file levels 0–19, draws 2–4 from 20–39, and draws 20–21 from 0–19 again.
        Assert.Equal(bands.SelectMany((n, b) => Enumerable.Repeat(b % 5, n)), moles.Select(i => i / 20));
        Assert.Equal(20, moles.Take(20).Distinct().Count());
        // Nails: five of the easy levels first, then every other level once.
        var nailKeys = Keys("nail_levels");
        int[] easy = Draw(misc, new NailLevelData(), Keys("nail_levels", true), 5);
        // Counts distinct found indexes only, so an unmatched -1 cannot count as one of the five
        // easy levels.
        Assert.Equal(5, easy.Distinct().Count(i => i >= 0));
        // The indexer throws KeyNotFoundException if a draw is not one of the normal nail levels.
        int[] normal = Enumerable.Range(0, nailKeys.Count).Select(_ => nailKeys[Key(misc.GetNextLevel().GetAllAnswers())]).ToArray();
        Assert.Equal(Enumerable.Range(0, nailKeys.Count), normal.OrderBy(i => i));
        // Teeth: every level once a pass, pass after pass.
        var toothKeys = Keys("tooth_levels");
        int[] teeth = Draw(misc, new ToothLevelData(), toothKeys, 2 * toothKeys.Count);
        Assert.Equal(Enumerable.Range(0, toothKeys.Count), teeth.Take(toothKeys.Count).OrderBy(i => i));
        Assert.Equal(Enumerable.Range(0, toothKeys.Count), teeth.Skip(toothKeys.Count).OrderBy(i => i));

        // With 0 as the second argument, the try levels below 120 are 6 and every 20th level after
        // it up to 86.
        Assert.Equal(new[] { 6, 26, 46, 66, 86 }, Enumerable.Range(0, 120).Where(l => misc.CanTryPlayingLevel(l, 0)));
        Assert.False(misc.CanTryPlayingLevel(26, 26));
        // Each result is the first try level strictly above the given one: 3 gives 6, 10 gives 26
        // and 26 gives 46.
        Assert.Equal(new[] { 6, 26, 46 }, new[] { 3, 10, 26 }.Select(misc.GetNextPlayingLevel));
    }
}
