/*
 * Checks the Good amount type: subtraction clamped at zero, scaling rounded away from zero, the
 * none test, equality and hashing, and merging by name. It also checks how GoodsSet and GoodsTable
 * turn asset entries into goods. Ref builds a GoodRef from a fresh GoodModel whose asset name
 * becomes the good's name. GoodsTable's private goods field is filled by reflection, since the
 * test has no other way to set it.
 */
using System.Linq;
using Rendania.Model;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The goods amounts that storage, trade, orders and rewards add, take and compare.</summary>
    public class GoodsTests
    {
        static GoodRef Ref(string name, int amount)
        {
            var model = ScriptableObject.CreateInstance<GoodModel>();
            model.name = name;
            return new GoodRef { good = model, amount = amount };
        }

        [Fact]
        public void ArithmeticFloorsSubtractionAtZeroAndRoundsScalingHalfAwayFromZero()
        {
            var wood = new Good("Wood", 5);
            // 5 - 7 is clamped to 0 instead of -2.
            Assert.Equal(new Good("Wood", 0), wood - 7);
            Assert.Equal(new Good("Wood", 2), wood - 3);
            Assert.Equal(new Good("Wood", 8), wood + 3);
            Assert.Equal(new Good("Wood", 15), wood * 3);
            // 5 × 0.5 = 2.5 rounds to 3.
            Assert.Equal(new Good("Wood", 3), wood * 0.5f);
        }

        /// <summary>
        /// A zero amount with a name still counts as a good. A negative amount or a null or empty
        /// name makes it none.
        /// </summary>
        [Theory]
        [InlineData("Wood", 0, false)]
        [InlineData("Wood", -1, true)]
        [InlineData(null, 3, true)]
        [InlineData("", 3, true)]
        public void IsNoneWhenAmountIsNegativeOrNameEmpty(string name, int amount, bool none)
        {
            Assert.Equal(none, new Good(name, amount).IsNone());
        }

        [Fact]
        public void EqualityNeedsNameAndAmountAndEqualGoodsHashAlike()
        {
            Assert.True(new Good("Wood", 3) == new Good("Wood", 3));
            Assert.True(new Good("Wood", 3) != new Good("Wood", 4));
            Assert.True(new Good("Wood", 3) != new Good("Stone", 3));
            Assert.False(new Good("Wood", 3).Equals(new Good("Stone", 3)));
            // Equal goods must hash alike, so they can serve as dictionary keys.
            Assert.Equal(new Good("Wood", 3).GetHashCode(), new Good("Wood", 3).GetHashCode());
        }

        [Fact]
        public void UnifyMergesAmountsByNameAndDropsTotalsAtOrBelowZero()
        {
            var goods = new[] { new Good("Wood", 3), new Good("Stone", 2), new Good("Wood", 4), new Good("Clay", 2), new Good("Clay", -2) };
            // Wood is 3 + 4 = 7, and Clay's 2 + (-2) = 0 is dropped. The result keeps the order of
            // first appearance.
            Assert.Equal(new[] { new Good("Wood", 7), new Good("Stone", 2) }, goods.Unify().ToArray());
        }

        [Fact]
        public void GoodsSetsGiveTheEntryThatEachIndexChooses()
        {
            var sets = new[]
            {
                new GoodsSet { goods = new[] { Ref("Wood", 1), Ref("Stone", 2) } },
                new GoodsSet { goods = new[] { Ref("Clay", 3), Ref("Herbs", 4), Ref("Eggs", 5) } },
            };
            // There is one index per set, in order: index 1 takes Stone from the first set, and
            // index 0 takes Clay from the second.
            Assert.Equal(new[] { new Good("Stone", 2), new Good("Clay", 3) }, sets.ToGoods(new[] { 1, 0 }));
        }

        [Fact]
        public void GoodsTableGivesDistinctGoodsInItsInclusiveAmountRange()
        {
            var table = ScriptableObject.CreateInstance<GoodsTable>();
            typeof(GoodsTable).GetField("goods", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(table, new[] { Ref("Wood", 1), Ref("Stone", 2), Ref("Clay", 3), Ref("Herbs", 4) });
            table.amounts = new Vector2Int(2, 3);
            var rng = new System.Random(7);
            var counts = new System.Collections.Generic.HashSet<int>();
            // 30 draws with seed 7 must each have 2 or 3 goods with no repeated name, and both
            // counts must turn up.
            for (var i = 0; i < 30; i++)
            {
                var goods = table.GetRandom(rng);
                counts.Add(goods.Count);
                Assert.Equal(goods.Count, goods.Select(g => g.name).Distinct().Count());
            }
            Assert.Equal(new[] { 2, 3 }, counts.OrderBy(c => c));
        }
    }
}
