/*
 * Checks AmountCalculator.AmountMatch against a table of amount, threshold and operator rows. The
 * operator is a flag set: a row matches when any one selected comparison holds, and None selects
 * none, so it never matches.
 */
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The amount comparison that conditions and requirements check counts with.</summary>
    public class AmountCalculatorTests
    {
        [Theory]
        [InlineData(3, 5, AmountOperator.LessThen, true)]
        [InlineData(5, 5, AmountOperator.LessThen, false)]
        [InlineData(5, 5, AmountOperator.Equals, true)]
        [InlineData(6, 5, AmountOperator.Equals, false)]
        [InlineData(6, 5, AmountOperator.MoreThen, true)]
        [InlineData(5, 5, AmountOperator.MoreThen, false)]
        [InlineData(5, 5, AmountOperator.LessThen | AmountOperator.Equals, true)]
        [InlineData(6, 5, AmountOperator.LessThen | AmountOperator.Equals, false)]
        [InlineData(4, 5, AmountOperator.MoreThen | AmountOperator.Equals, false)]
        [InlineData(5, 5, AmountOperator.None, false)]
        public void AmountMatchesWhenAnySelectedComparisonHolds(int amount, int against, AmountOperator op, bool match)
        {
            Assert.Equal(match, AmountCalculator.AmountMatch(amount, against, op));
            // Shifting both sides by the same half shows that fractional amounts compare the same
            // way: 5.5 against 5.5 still equals, and 3.5 is still less than 5.5.
            Assert.Equal(match, AmountCalculator.AmountMatch(amount + 0.5f, against + 0.5f, op));
        }
    }
}
