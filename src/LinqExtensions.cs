using System;
using System.Collections.Generic;
using System.Linq;

public static class LinqExtensions 
{
    /// <summary>
    /// Lazy inverse of Where: keeps elements for which predicate is false.
    /// </summary>
    public static IEnumerable<TSource> WhereNot<TSource>(this IEnumerable<TSource> source,
         Func<TSource, bool> predicate) 
    {
        return source.Where(e => !predicate(e));
    }
}
