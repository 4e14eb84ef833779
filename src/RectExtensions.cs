/*
 * Picks a random point inside a rect, calling UnityEngine.Random separately for each axis.
 */
using UnityEngine;

public static class RectExtensions
{
    public static Vector2 Random(this Rect bound)
    {
        return new Vector2(
            UnityEngine.Random.Range(bound.x, bound.xMax),
            UnityEngine.Random.Range(bound.y, bound.yMax));
    }
}
