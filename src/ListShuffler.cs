/*
 * List versions of the array helpers: an in-place Fisher–Yates shuffle, a shuffled copy, a random
 * element or index, removing and returning an element, copying, and name and index queries. Every
 * random call uses the rng passed in or one shared static instance.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Rendania;
using UnityEngine.Assertions;

public static class ListShuffler
{
    static System.Random internalRng = new System.Random();

    public static List<T> Shuffle<T>(this List<T> list, System.Random rng = null)
    {
        var _rng = rng ?? internalRng;
        var n = list.Count;
        while (n > 1) {
            n--;
            // k is drawn from 0..n, n included, so an element may stay where it is; this keeps
            // every ordering equally likely.
            var k = _rng.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
        return list;
    }

    public static List<T> ShuffleToNew<T>(this List<T> list, System.Random rng = null)
    {
        // The copy holds the same element references, and only its order changes.
        var newList = new List<T>(list);
        newList.Shuffle(rng);
        return newList;
    }

    public static T RandomElement<T>(this List<T> list, System.Random rng = null)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(list.Count >= 1, "Can't pick random from empty list!");
        
        var _rng = rng ?? internalRng;
        return list[_rng.Next(0, list.Count)];
    }

    public static int RandomIndex<T>(this IList<T> list, System.Random rng = null)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(list.Count >= 1, "Can't pick random from empty list!");

        var _rng = rng ?? internalRng;
        return _rng.Next(0, list.Count);
    }

    /// <summary>
    /// index defaults to 0, which takes from the front; RemoveAt then shifts every later element
    /// down one slot.
    /// </summary>
    public static T Pull<T>(this List<T> list, int index = 0)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(list.Count >= 1, "Can't take anything from empty list!");

        var element = list[index];
        list.RemoveAt(index);
        return element;
    }

    public static List<T> Duplicate<T>(this List<T> list)
    {
        return new List<T>(list);
    }
    
    public static List<string> ToNamesList<T>(this IEnumerable<T> list) where T : SO
    {
        return list.Select(s => s.Name).ToList();
    }

    public static bool HasIndex<T>(this IEnumerable<T> list, int index)
    {
        // Count() can enumerate the whole sequence when it is not a collection.
        return index >= 0 && index < list.Count();
    }
}
