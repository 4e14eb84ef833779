/*
 * Tests an amount against a threshold with a flags operator, checking the less, equal and more
 * cases in turn and returning true on the first that is both set and satisfied, so an operator
 * holding several flags matches when any of its tests passes.
 */
namespace Rendania
{
    public static class AmountCalculator
    {
        public static bool AmountMatch(int amount, int toCheckAgainst, AmountOperator op)
        {
            if (HasFlag(op, AmountOperator.LessThen) && amount < toCheckAgainst)
                return true;
            if (HasFlag(op, AmountOperator.Equals) && amount == toCheckAgainst)
                return true;
            if (HasFlag(op, AmountOperator.MoreThen) && amount > toCheckAgainst)
                return true;
            return false;
        }

        /// <summary>
        /// Float overload with the same checks; Equals needs exact equality, and NaN fails every
        /// comparison.
        /// </summary>
        public static bool AmountMatch(float amount, float toCheckAgainst, AmountOperator op)
        {
            if (HasFlag(op, AmountOperator.LessThen) && amount < toCheckAgainst)
                return true;
            if (HasFlag(op, AmountOperator.Equals) && amount == toCheckAgainst)
                return true;
            if (HasFlag(op, AmountOperator.MoreThen) && amount > toCheckAgainst)
                return true;
            return false;
        }
        
        /// <summary>
        /// Any shared bit counts, so an operator value of zero matches nothing.
        /// </summary>
        private static bool HasFlag(AmountOperator value, AmountOperator toCheck)
            => (value & toCheck) != 0;
    }
}
