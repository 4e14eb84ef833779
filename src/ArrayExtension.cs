/*
 * Small helpers on arrays and lists: element-by-element comparison, bracketed string rendering,
 * rotation by one, a membership test, and an append that returns a new array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ArrayExtension
{
    /// <summary>
    /// Only array's length is used, so toCompere must be at least as long; any extra elements in
    /// toCompere are ignored.
    /// </summary>
    public static bool CompereUnsafe(this bool[] array, bool[] toCompere)
    {
        var len = array.Length;
      
        for (var i = 0; i < len; i++)
        {
            if (array[i] != toCompere[i])
                return false;
        }

        return true;
    }

    public static string Stringify<T>(this IList<T> array)
    {
        var result = "";
        for (var i = 0; i < array.Count; i++)
            result += $"[{array[i]}]";

        return result;
    }
    
    /// <summary>
    /// Rotates right by one, so {a,b,c} becomes {c,a,b}; an empty array throws on the first read.
    /// </summary>
    public static void ShiftContent<T>(this T[] arr)
    {
        T last = arr[arr.Length - 1];
        for (int i = arr.Length - 1; i > 0; i--)
        {
            arr[i] = arr[i - 1];
        }
        arr[0] = last;
    }

    public static bool Contains<T>(this T[] arr, T item)
    {
        var len = arr.Length;
      
        for (var i = 0; i < len; i++)
        {
            if (object.Equals(arr[i], item))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Builds a new array one element longer and leaves arr unchanged.
    /// </summary>
    public static T[] ForceAdd<T>(this T[] arr, T element)
    {
        var list = arr.ToList();
        list.Add(element);
        return list.ToArray();
    }
}
