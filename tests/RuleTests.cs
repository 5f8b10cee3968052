/*
 * Exercises the utility rules directly, mostly without booting the game: triggers that fire their
 * actions when a condition passes, time strings, a seeded shuffle that keeps a prefix, movement
 * along a path at a set speed, smoothed and slerped paths, spring value conversions, and random
 * picks that skip excluded indices. Each test builds its own inputs and checks results against
 * numbers worked out by hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the utilities the jobs rest on.
public class RuleTests : GameTest
{
    /// <summary>
    /// Condition whose Detect result the test sets through pass, counting each call in calls so a
    /// test can see whether the trigger went on checking after an earlier condition passed.
    /// </summary>
    class Counting : TriggerBaseCondition
    {
        public bool pass;
        public int calls;
        public override bool Detect(TriggerBaseContext ctx) { calls++; return pass; }
    }

    /// <summary>
    /// Action that only counts how many times the trigger ran it.
    /// </summary>
    class Recording : TriggerBaseAction
    {
        public int done;
        public override void Done(TriggerBaseContext ctx) { done++; }
    }

    /// <summary>
    /// first passes, so the action runs once, and second.calls stays 0: conditions are checked in
    /// order and checking stops at the first pass. Once disabled, a further check runs nothing.
    /// With both conditions failing, DetectAllConditions gives false.
    /// </summary>
    [Fact]
    public void TriggerFiresWhenAnyConditionPassesAndNotWhenDisabled()
    {
        var trigger = new TriggerObject<TriggerBaseContext>();
        var first = new Counting { pass = true };
        var second = new Counting();
        var action = new Recording();
        trigger.AddConditions(first, second);
        trigger.AddActions(action);
        trigger.CheckForTrigger(new TriggerBaseContext());
        Assert.Equal(1, action.done);
        Assert.Equal(0, second.calls);
        trigger.SetEnabled(false);
        trigger.CheckForTrigger(new TriggerBaseContext());
        Assert.Equal(1, action.done);
        first.pass = false;
        Assert.False(trigger.DetectAllConditions(new TriggerBaseContext()));
    }

    [Fact]
    public void TimeFormats()
    {
        // 3 * 86400 + 5 seconds is just over three days, so the day form is used. In the short
        // form, 86400 + 60 gives the singular "1 day".
        Assert.Equal("3 days left", DateTimeUtil.FormatTime(3 * 86400 + 5));
        Assert.Equal("1 day left", DateTimeUtil.FormatShortTime(86400 + 60));
        // 3723 seconds is 1 h 2 min 3 s. FormatStandardTime leaves out the hour below one hour
        // (123 s gives 02:03) and shows it from one hour on (3605 s gives 01:00:05).
        Assert.Equal("01:02:03", DateTimeUtil.FormatTime(3723));
        Assert.Equal("02:03", DateTimeUtil.FormatStandardTime(123));
        Assert.Equal("01:00:05", DateTimeUtil.FormatStandardTime(3605));
    }

    [Fact]
    public void ShuffleKeepsItemsAndLeavesThePrefix()
    {
        var list = Enumerable.Range(0, 20).ToList();
        // The assertions show that the first argument is how many leading items stay in place and
        // that the second fixes the order: a repeat with 42 gives the same list, and no items are
        // lost or duplicated.
        list.Shuffle(5, 42);
        Assert.Equal(Enumerable.Range(0, 5), list.Take(5));
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
        var again = Enumerable.Range(0, 20).ToList();
        again.Shuffle(5, 42);
        Assert.Equal(list, again);
    }

    [Fact]
    public void PathCalculatorFollowsTheSegmentsAtItsSpeed()
    {
        // The segments are 5 long (0,0 to 3,4) and 4 long (3,4 to 3,8), so 9 in all, which takes
        // 4.5 s at speed 2.
        var calc = new PathCalculator(2f, new Vector3(0, 0, 0), new Vector3(3, 4, 0), new Vector3(3, 8, 0));
        int passed = -1;
        // At 3.5 s the distance is 7: that covers the first segment and 2 more, so the callback
        // reports point 1 passed, and the path holds the start, the corner and the current point
        // at y = 6.
        List<Vector3> path = calc.CalculatePath(3.5f, n => passed = n);
        Assert.Equal(1, passed);
        Assert.Equal(3, path.Count);
        Assert.Equal(6f, path[2].y, 3);
        // 4.4 s covers 8.8 of the 9 units and is not finished; 4.5 s reaches the end exactly.
        Assert.False(calc.isFinished(4.4f));
        Assert.True(calc.isFinished(4.5f));
    }

    [Fact]
    public void SmoothAndSlerpPathsEndOnTheirPoints()
    {
        // Three control points give 40 smoothed points, and the last one lands on the final
        // control point.
        List<Vector3> smooth = PathGenerator.GetSmoothPoints(new[] { Vector3.zero, new Vector3(1, 1, 0), new Vector3(2, 0, 0) });
        Assert.Equal(40, smooth.Count);
        Assert.True(Vector3.Distance(smooth.Last(), new Vector3(2, 0, 0)) < 1e-3f);
        // Between two unit vectors with 3 as the count, the arc has 5 points. Its middle point
        // keeps length 1, so the path stays on the circle instead of cutting across the chord.
        Vector3[] arc = PathGenerator.GenSlerpPath(new Vector3(1, 0, 0), new Vector3(0, 1, 0), 3);
        Assert.Equal(5, arc.Length);
        Assert.Equal(1f, arc[2].magnitude, 3);
    }

    [Fact]
    public void SpringValueConversions()
    {
        // 5 is halfway through 0..10, so it maps to 150, halfway through 100..200.
        Assert.Equal(150f, SpringUtil.MapValueFromRangeToRange(5, 0, 10, 100, 200), 3);
        // Origami value 40 gives tension 230.2 and 0 gives exactly 0. Friction 7 gives 22, and the
        // inverse call takes 230.2 back to 40.
        Assert.Equal(230.2f, OrigamiValueConverter.GetTensionFromOrigamiValue(40), 3);
        Assert.Equal(0f, OrigamiValueConverter.GetTensionFromOrigamiValue(0));
        Assert.Equal(22f, OrigamiValueConverter.GetFrictionFromOrigamiValue(7), 3);
        Assert.Equal(40f, OrigamiValueConverter.GetOrigamiValueFromTension(230.2f), 3);
    }

    [Fact]
    public void RandomItemSkipsExcludedIndices()
    {
        var items = new[] { "a", "b", "c" };
        // Excluding 0 and 2 leaves only index 1. Thirty repeats make a chance pass unlikely if
        // excluded items could still be picked.
        for (int i = 0; i < 30; i++)
        {
            Assert.Equal("b", items.GetRandomItem(out int index, new[] { 0, 2 }));
            Assert.Equal(1, index);
        }
        // When every index is excluded, including a duplicate 0, the result is null and the index
        // is -1.
        Assert.Null(items.GetRandomItem(out int none, new[] { 0, 1, 2, 0 }));
        Assert.Equal(-1, none);
    }
}
