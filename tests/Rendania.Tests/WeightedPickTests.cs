/*
 * Checks the weighted-pick and chance-drop extension methods on a fixed table weighted 2, 3 and 5,
 * passing in a Random whose rolls each test chooses. Entry serves both as a weightable and as a
 * drop, with its chance equal to its weight, so one table covers both kinds of pick. The facts pin
 * which cumulative span a roll falls in, that exclusion lists, filters and zero weights keep
 * entries out, that weighted lists hold no repeats, and how chance values decide drops.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Weighted picks and chance drops that choose traders, rewards, effects and buildings.</summary>
    public class WeightedPickTests
    {
        class Entry : IWeightable<string>, IDrop<string>
        {
            /// <summary>
            /// Chance is set to the weight, so a weight of 100 gives a chance of 100 and -1 a
            /// chance of -1 in the drop fact.
            /// </summary>
            public Entry(string value, int weight) { Value = value; Weight = weight; Chance = weight; }
            public int Weight { get; }
            public float Chance { get; }
            public string Value { get; }
        }

        /// <summary>A roll picked from the bounds the code asks for.</summary>
        class Roll : Random
        {
            /// <summary>
            /// Receives the bounds the code under test passes and returns the chosen roll; both
            /// integer Next overloads route here.
            /// </summary>
            readonly Func<int, int, int> pick;
            public Roll(Func<int, int, int> pick) { this.pick = pick; }
            public override int Next(int minValue, int maxValue) => pick(minValue, maxValue);
            public override int Next(int maxValue) => pick(0, maxValue);
        }

        /// <summary>
        /// Total weight 10, and the asserts below fix the spans as A for rolls 0–1, B for 2–4 and C
        /// for 5–9: a roll of 1 picks A, 2 and 4 pick B, and 5 and max − 1 pick C.
        /// </summary>
        static readonly Entry[] Entries = { new Entry("A", 2), new Entry("B", 3), new Entry("C", 5) };

        [Fact]
        public void WeightedRandomPicksTheEntryWhoseWeightSpanHoldsTheRoll()
        {
            string Pick(Func<int, int, int> roll) => Entries.GetWeightedRandom<string>(new Roll(roll));
            Assert.Equal("A", Pick((min, max) => 1));
            Assert.Equal("B", Pick((min, max) => 2));
            Assert.Equal("B", Pick((min, max) => 4));
            Assert.Equal("C", Pick((min, max) => 5));
            Assert.Equal("C", Pick((min, max) => max - 1));
            // An empty table gives null.
            Assert.Null(new Entry[0].GetWeightedRandom<string>(new Roll((min, max) => 0)));
        }

        [Fact]
        public void ExcludedAndFilteredEntriesAreNeverPicked()
        {
            foreach (var top in new[] { false, true })
            {
                // The lowest and the highest roll the bounds allow give the same entry, so
                // excluded entries hold no part of the span.
                var rng = new Roll((min, max) => top ? max - 1 : min);
                Assert.Equal("B", Entries.GetWeightedRandom<string, Entry>(new List<string> { "A", "C" }, rng));
                Assert.Equal("C", Entries.GetWeightedRandomOrDefault<string, Entry>(v => v != "A" && v != "B", rng));
            }
            // A filter that rejects every entry gives null.
            Assert.Null(Entries.GetWeightedRandomOrDefault<string, Entry>(v => false, new Random(1)));
        }

        [Fact]
        public void ExcludingAndFilteredPicksUseTheSameSpansAndNeverPickAZeroWeight()
        {
            var entries = new[] { new Entry("zero", 0), new Entry("A", 2), new Entry("B", 3) };
            foreach (var (roll, expected) in new[] { (0, "A"), (1, "A"), (2, "B"), (4, "B") })
            {
                // Rolls are kept below the upper bound. The zero-weight entry has an empty span,
                // so roll 0 lands on A: with weights 0, 2 and 3, A covers 0–1 and B covers 2–4.
                var rng = new Roll((min, max) => Math.Min(roll, max - 1));
                Assert.Equal(expected, entries.GetWeightedRandom<string, Entry>(new List<string>(), rng));
                Assert.Equal(expected, entries.GetWeightedRandomOrDefault<string, Entry>(v => true, rng));
            }
        }

        [Fact]
        public void WeightedListHasNoRepeatsAndStopsWhenEntriesRunOut()
        {
            // Five entries are asked for but only A and C pass the filter, so the list ends at
            // two; sorting makes the check independent of the order the seed gives.
            var list = Entries.GetWeightedList<string, Entry>(5, v => v != "B", new Random(3));
            list.Sort();
            Assert.Equal(new[] { "A", "C" }, list);
        }

        [Fact]
        public void ChanceDropsReadChanceAsPercentAndSkipFilteredEntries()
        {
            var table = new IDrop<string>[] { new Entry("always", 100), new Entry("never", -1), new Entry("filtered", 100) };
            // Repeated 50 times with the default random source, so a chance of 100 must drop every
            // time and -1 never.
            for (var i = 0; i < 50; i++)
            {
                Assert.Equal(new[] { "always", "filtered" }, table.GetRandom().ToArray());
                Assert.Equal(new[] { "always" }, table.GetRandom<string, IDrop<string>>(v => v != "filtered").ToArray());
            }
        }
    }
}
