/*
 * Counter-style dictionary helpers. Change adds to a value and creates it at zero when the key is
 * missing; GetSafe returns zero for a missing key; AddSafe appends to a per-key list and creates
 * the list first. Copy makes a shallow copy, and ToJson serializes through Json.NET.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public static class DictionaryExtensions
{
    public static void Change<T>(this Dictionary<T, float> dict, T key, float change)
    {
        if (!dict.ContainsKey(key))
            dict.Add(key, 0f);

        // Example: Change("gold", 5) on an empty dictionary stores 5, and a second call makes it
        // 10.
        dict[key] += change;
    }
    
    /// <summary>
    /// change defaults to 1, so a bare Change(key) counts one occurrence.
    /// </summary>
    public static void Change<T>(this Dictionary<T, int> dict, T key, int change = 1)
    {
        if (!dict.ContainsKey(key))
            dict.Add(key, 0);

        dict[key] += change;
    }
    
    public static void Change<T>(this Dictionary<T, long> dict, T key, long change)
    {
        if (!dict.ContainsKey(key))
            dict.Add(key, 0);

        dict[key] += change;
    }

    public static float GetSafe(this Dictionary<string, float> dict, string key)
    {
        if (!dict.ContainsKey(key))
            return 0f;

        return dict[key];
    }
    
    public static int GetSafe(this Dictionary<string, int> dict, string key)
    {
        if (!dict.ContainsKey(key))
            return 0;
    
        return dict[key];
    }
    
    public static long GetSafe(this Dictionary<string, long> dict, string key)
    {
        if (!dict.ContainsKey(key))
            return 0;
    
        return dict[key];
    }

    public static void AddSafe<T, U>(this Dictionary<T, List<U>> dict, T key, U value)
    {
        if (!dict.ContainsKey(key))
            dict[key] = new List<U>();
        
        dict[key].Add(value);
    }

    public static Dictionary<T, U> Copy<T, U>(this Dictionary<T, U> dict)
    {
        // The new dictionary shares value references and uses the default key comparer, not dict's
        // comparer.
        return dict.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    public static string ToJson<T, U>(this Dictionary<T, U> dict)
    {
        return JsonConvert.SerializeObject(dict);
    }
}
