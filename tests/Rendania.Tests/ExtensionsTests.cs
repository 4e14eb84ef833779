/*
 * Checks the small helper extensions against fixed inputs and, where randomness is involved,
 * seeded generators. The helpers covered are wrapping modulo, percent and decimal rounding, array
 * rotation and growth, MinBy and MaxBy tie handling, dictionary counters, shuffles, list pulls and
 * grid or range conversion. Each test builds its own data, so no state is shared and the order of
 * the tests does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The first commit's helpers that rotations, trade values, percents, picks and the grid rest on.</summary>
    public class ExtensionsTests
    {
        [Fact]
        public void NumbersWrapRoundAndTruncateAsTheGameShowsThem()
        {
            // C#'s % would give -1 here, but ModAbs keeps the result in 0..3 for divisor 4, so -1
            // wraps to 3.
            Assert.Equal(3, (-1).ModAbs(4));
            Assert.Equal(1, 5.ModAbs(4));
            // 0.257 is 25.7 percent, which floors to 25 but rounds to 26 on the next line.
            Assert.Equal(25, 0.257f.FloorToPerc());
            Assert.Equal(26, 0.257f.RoundToPerc());
            // Midpoints go away from zero, so 2.5 gives 3 and -2.5 gives -3. Math.Round's default
            // to-even rule would give 2 and -2.
            Assert.Equal(3, 2.5f.RoundToIntMath());
            Assert.Equal(-3, (-2.5f).RoundToIntMath());
            // RoundTo(2) cuts 1.239 to 1.23 rather than rounding to 1.24, and it does the same
            // toward zero for the negative case. The 4 is the decimal precision that absorbs float
            // error.
            Assert.Equal(1.23, 1.239f.RoundTo(2), 4);
            Assert.Equal(-1.23, (-1.239f).RoundTo(2), 4);
        }

        [Fact]
        public void ArraysShiftGrowAndSearchAsSaid()
        {
            var arr = new[] { "a", "b", "c" };
            // ShiftContent rotates the array in place by one: the last element moves to the front.
            arr.ShiftContent();
            Assert.Equal(new[] { "c", "a", "b" }, arr);
            // ForceAdd returns a new, longer array, and the original keeps its 3 elements.
            var grown = arr.ForceAdd("d");
            Assert.Equal(new[] { "c", "a", "b", "d" }, grown);
            Assert.Equal(3, arr.Length);
            // A null element matches a null search value.
            Assert.True(new[] { "a", null }.Contains((string)null));
            Assert.False(arr.Contains("d"));
            // The third element of the longer array does not make the arrays differ. The mismatch
            // at index 1 on the next line does.
            Assert.True(new[] { true, false }.CompereUnsafe(new[] { true, false, true }));
            Assert.False(new[] { true, false }.CompereUnsafe(new[] { true, true }));
        }

        [Fact]
        public void MinByAndMaxByKeepTheFirstOfEqualKeysAndRefuseEmpty()
        {
            // Key 1 appears at "b" and "d" and key 3 at "c" and "e", so each search returns the
            // earlier item.
            var items = new[] { ("a", 2), ("b", 1), ("c", 3), ("d", 1), ("e", 3) };
            Assert.Equal("b", EnumerableSearcher.MinBy(items, i => i.Item2).Item1);
            Assert.Equal("c", EnumerableSearcher.MaxBy(items, i => i.Item2).Item1);
            // An empty sequence throws instead of returning a default.
            Assert.Throws<InvalidOperationException>(() => EnumerableSearcher.MinBy(new int[0], i => i));
            // WhereNot keeps the elements for which the predicate is false.
            Assert.Equal(new[] { 1, 3 }, new[] { 1, 2, 3, 4 }.WhereNot(i => i % 2 == 0));
        }

        [Fact]
        public void DictionaryChangesStartFromZeroAndSafeReadsAddNothing()
        {
            var ints = new Dictionary<string, int>();
            // Change on a missing key starts from 0: 0 + 3 - 1 = 2.
            ints.Change("wood", 3);
            ints.Change("wood", -1);
            Assert.Equal(2, ints.GetSafe("wood"));
            var floats = new Dictionary<string, float>();
            floats.Change("amber", 1.5f);
            Assert.Equal(1.5f, floats.GetSafe("amber"));
            // A missing key reads as 0, and the next line shows the read does not insert the key.
            Assert.Equal(0f, floats.GetSafe("stone"));
            Assert.False(floats.ContainsKey("stone"));
            var lists = new Dictionary<int, List<string>>();
            // AddSafe creates the list on first use and appends to it afterwards.
            lists.AddSafe(1, "x");
            lists.AddSafe(1, "y");
            Assert.Equal(new[] { "x", "y" }, lists[1]);
            // The copy is a separate dictionary: 2 + 5 = 7 lands in it, while the original keeps
            // 2.
            var copy = ints.Copy();
            copy.Change("wood", 5);
            Assert.Equal(2, ints["wood"]);
        }

        [Fact]
        public void ShufflesKeepEveryElementRepeatWithASeedAndLeaveSourcesOfCopiesAlone()
        {
            var source = Enumerable.Range(0, 20).ToList();
            // With seed 5 the shuffled copy differs in order, holds the same 20 values, leaves the
            // source untouched and repeats exactly for the same seed.
            var shuffled = source.ShuffleToNew(new System.Random(5));
            Assert.Equal(Enumerable.Range(0, 20), source);
            Assert.NotEqual(source, shuffled);
            Assert.Equal(source, shuffled.OrderBy(i => i));
            Assert.Equal(shuffled, source.ShuffleToNew(new System.Random(5)));
            var array = source.ToArray();
            var arrayShuffled = array.ShuffleToNew(new System.Random(5));
            Assert.Equal(Enumerable.Range(0, 20), array);
            Assert.Equal(source, arrayShuffled.OrderBy(i => i));
            // Pull removes and returns the first element, leaving 19 elements that start at 1.
            // This is why index 19 is out of range below.
            Assert.Equal(0, source.Pull());
            Assert.Equal(1, source[0]);
            Assert.True(source.HasIndex(18));
            Assert.False(source.HasIndex(19) || source.HasIndex(-1));
        }

        [Fact]
        public void GridAndRangeHelpersFloorAndIncludeTheUpperBound()
        {
            // ToGrid floors x and z and drops y, so -0.2 becomes -1 and 3.7 becomes 3.
            Assert.Equal(new Vector2Int(-1, 3), new Vector3(-0.2f, 5f, 3.7f).ToGrid());
            // ToWorldCenter adds 0.5 on both axes and puts the point at height 0.
            Assert.Equal(new Vector3(2.5f, 0f, 3.5f), new Vector2Int(2, 3).ToWorldCenter());
            // An int range includes both ends, so 4 is inside (2, 4) and 5 is not.
            Assert.True(new Vector2Int(2, 4).Contains(4) && !new Vector2Int(2, 4).Contains(5));
            var rng = new System.Random(9);
            // 200 rolls with seed 9 hit exactly 2, 3 and 4.
            var rolls = Enumerable.Range(0, 200).Select(_ => new Vector2Int(2, 4).Random(rng)).ToList();
            Assert.Equal(new[] { 2, 3, 4 }, rolls.Distinct().OrderBy(i => i));
            // A float range is half-open at [1, 2). The check for a maximum above 1.9 shows the
            // draws reach near the top.
            var floats = Enumerable.Range(0, 200).Select(_ => new Vector2(1f, 2f).Random(rng)).ToList();
            Assert.True(floats.All(f => f >= 1f && f < 2f) && floats.Max() > 1.9f);
        }
    }
}
