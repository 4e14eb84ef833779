/*
 * Random picks and in-place Fisher–Yates shuffling for arrays and sequences, drawing from the rng
 * passed in or from one shared static instance. The emptiness check runs only when
 * DebugModes.Assertions is on; otherwise an empty input throws when it is indexed.
 */
using Rendania;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public static class ArrayShuffler 
{
    /// <summary>
    /// Used by every call that passes no rng; passing a seeded rng instead makes the results
    /// repeatable.
    /// </summary>
    static System.Random internalRng = new System.Random();
    
    public static T RandomElement<T>(this IEnumerable<T> collection, System.Random rng = null)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(collection.Count() >= 1, "Can't pick random from empty collection!");
        
        var _rng = rng ?? internalRng;
        // Count() and ElementAt can each walk the whole sequence when it is not an indexed
        // collection.
        return collection.ElementAt(_rng.Next(0, collection.Count()));
    }
    
    
    public static T RandomElement<T>(this T[] array, System.Random rng = null)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(array.Length >= 1, "Can't pick random from empty array!");
        
        var _rng = rng ?? internalRng;
        return array[_rng.Next(0, array.Length)];
    }

    public static int RandomIndex<T>(this T[] array, System.Random rng = null)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(array.Length >= 1, "Can't pick random from empty array!");

        var _rng = rng ?? internalRng;
        return _rng.Next(0, array.Length);
    }
    
    public static T[] Shuffle<T>(this T[] list, System.Random rng = null)
    {
        var _rng = rng ?? internalRng;
        var n = list.Length;
        // Each step swaps slot n with a random index in [0, n]; for length 3 the last slot draws k
        // from 0..2, then the middle slot from 0..1.
        while (n > 1) {
            n--;
            var k = _rng.Next(n + 1);
            var value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
        return list;
    }
    
    /// <summary>
    /// Copies first, so the input array keeps its order.
    /// </summary>
    public static T[] ShuffleToNew<T>(this T[] arr, System.Random rng = null)
    {
        var _rng = rng ?? internalRng;
        var newArr = new T[arr.Length];
        Array.Copy(arr, newArr, arr.Length);
        newArr.Shuffle(_rng);
        return newArr;
    }
}
