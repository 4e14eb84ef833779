/*
 * Finds the element whose projected key is smallest or largest in a single pass, comparing keys
 * with the comparer given or with Comparer<TKey>.Default. The selector runs once per element. Ties
 * keep the earliest element, because only a strictly smaller or larger key replaces the current
 * pick. A null source or selector throws, and so does an empty sequence.
 */
using System;
using System.Collections.Generic;

public static class EnumerableSearcher
{
    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
        return source.MinBy(selector, null);
    }

    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));
        if (selector == null) throw new ArgumentNullException(nameof(selector));
        // A null comparer means default ordering; the overloads without a comparer pass null to
        // reach this line.
        comparer = comparer ?? Comparer<TKey>.Default;

        // The using block disposes the enumerator even when selector or comparer throws.
        using (var sourceIterator = source.GetEnumerator())
        {
            // The first element seeds the result, so no sentinel key is needed, and an empty
            // sequence throws here.
            if (!sourceIterator.MoveNext())
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }
            var min = sourceIterator.Current;
            var minKey = selector(min);
            while (sourceIterator.MoveNext())
            {
                var candidate = sourceIterator.Current;
                var candidateProjected = selector(candidate);
                // The test is strictly less than, so for keys 3, 1, 1 the element at index 1 is
                // kept.
                if (comparer.Compare(candidateProjected, minKey) < 0)
                {
                    min = candidate;
                    minKey = candidateProjected;
                }
            }
            return min;
        }
    }

    public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
        return source.MaxBy(selector, null);
    }

    public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));
        if (selector == null) throw new ArgumentNullException(nameof(selector));
        comparer = comparer ?? Comparer<TKey>.Default;

        using (var sourceIterator = source.GetEnumerator())
        {
            if (!sourceIterator.MoveNext())
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }
            var max = sourceIterator.Current;
            var maxKey = selector(max);
            while (sourceIterator.MoveNext())
            {
                var candidate = sourceIterator.Current;
                var candidateProjected = selector(candidate);
                // The test is strictly greater than, so for keys 5, 2, 5 the first element wins.
                if (comparer.Compare(candidateProjected, maxKey) > 0)
                {
                    max = candidate;
                    maxKey = candidateProjected;
                }
            }
            return max;
        }
    }
}
