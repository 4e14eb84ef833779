/*
 * LINQ-style helpers: a negated Where filter, an eager ForEach over any sequence, and a lookup by
 * Id for identifiable items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class LinqExtensions 
{
    public static IEnumerable<TSource> WhereNot<TSource>(this IEnumerable<TSource> source,
         Func<TSource, bool> predicate) 
    {
        // Deferred like Where: predicate runs only when the result is enumerated.
        return source.Where(e => !predicate(e));
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        // Runs immediately and enumerates source once.
        foreach (var element in source)
            action(element);
    }

    /// <summary>
    /// First element with the id, or null when there is none.
    /// </summary>
    public static T GetById<T>(this IEnumerable<T> source, int id) where T : class, Rendania.IIdentifiable
    {
        return source.FirstOrDefault(e => e.Id == id);
    }
}
