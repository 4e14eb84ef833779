/*
 * Converts between world positions on the x-z plane and integer grid cells, and draws random
 * values from min-max ranges stored in vectors.
 */
using System;
using UnityEngine;

public static class VectorExtensions 
{
    public static Vector2Int ToGrid(this Vector3 pos)
    {
        // Flooring maps -0.5 to cell -1 rather than 0, so cells stay one unit wide on both sides
        // of zero.
        return new Vector2Int(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.z));
    }
    
    public static Vector3 RoundToGrid(this Vector3 pos)
    {
        return new Vector3(Mathf.Floor(pos.x), 0f, Mathf.Floor(pos.z));
    }
    
    public static Vector3 ToWorld(this Vector2Int pos)
    {
        return new Vector3(pos.x, 0f, pos.y);
    }

    public static Vector3 ToWorldCenter(this Vector2Int pos)
    {
        // Example: cell (2, 3) has its center at world (2.5, 0, 3.5).
        return new Vector3(pos.x + 0.5f, 0f, pos.y + 0.5f);
    }

    public static Vector2Int Invert(this Vector2Int v2)
    {
        return new Vector2Int(v2.y, v2.x);
    }

    public static int Random(this Vector2Int range)
    {
        // Adds 1 because the upper bound of the int Range is exclusive; this makes range.y
        // reachable, so (1, 3) yields 1, 2 or 3.
        return UnityEngine.Random.Range(range.x, range.y + 1);
    }

    public static int Random(this Vector2Int range, System.Random random)
    {
        return random.Next(range.x, range.y + 1);
    }
    
    public static float Random(this Vector2 range)
    {
        return UnityEngine.Random.Range(range.x, range.y);
    }
    
    public static float Random(this Vector2 range, System.Random random)
    {
        // NextDouble is in [0, 1), so the result spans range.x up to just under range.y.
        return (float) (random.NextDouble() * (range.y - range.x) + range.x);
    }
    
    public static Vector2Int Rotate(this Vector2Int size)
    {
        return new Vector2Int(size.y, size.x);
    }

    public static bool Contains(this Vector2Int range, int n)
    {
        return n >= range.x && n <= range.y;
    }
    
}
