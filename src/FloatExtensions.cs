/*
 * Float conversions built on Mathf: scaling to percent, rounding, flooring, ceiling, truncating to
 * decimal places, snapping to multiples and formatting percent text.
 */
using UnityEngine;

public static class FloatExtensions
{
    public static int FloorToPerc(this float value)
    {
        return Mathf.FloorToInt(value * 100);
    }
    
    public static int RoundToPerc(this float value)
    {
        return Mathf.RoundToInt(value * 100);
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even, so 2.5 gives 2; RoundToIntMath below rounds halves
    /// away from zero and gives 3.
    /// </summary>
    public static int RoundToInt(this float value)
    {
        return Mathf.RoundToInt(value);
    }
    
    public static int RoundToIntMath(this float value)
    {
        return (int)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
    }

    public static int FloorToInt(this float value)
    {
        return Mathf.FloorToInt(value);
    }

    public static int CeilToInt(this float value)
    {
        return Mathf.CeilToInt(value);
    }

    public static int CeilToPerc(this float value)
    {
        return Mathf.CeilToInt(value * 100);
    }
    
    public static Vector3 ToVector3(this float value)
    {
        return new Vector3(value, value, value);
    }
    
    public static float RoundTo(this float value, int decimalPlaces)
    {
        // Truncates toward zero rather than rounding: 1.239 with 2 places becomes (int)123.9 =
        // 123, then 1.23.
        return (int) (value * Mathf.Pow(10f, decimalPlaces)) / Mathf.Pow(10f, decimalPlaces);
    }

    public static int RoundToNearest(this float value, int roundTo)
    {
        // Example: 17 with roundTo 5 is RoundToInt(3.4) = 3, which gives 15.
        return Mathf.RoundToInt(value / roundTo) * roundTo;
    }

    public static bool Approximately(this float value, float other)
    {
        return Mathf.Approximately(value, other);
    }

    public static string ToPercText(this float value, string percSign)
    {
        return $"{value.RoundToPerc()}{percSign}";
    }
    
    public static string ToPercText(this float value, int digits, string percSign = "%")
    {
        // digits truncates through RoundTo and the value is not scaled by 100, so 0.256 with 1
        // digit shows "0.2%".
        return $"{value.RoundTo(digits)}{percSign}";
    }

    /// <summary>
    /// Rounds the value itself without scaling by 100, so 12.6 gives "13%".
    /// </summary>
    public static string RoundToPercText(this float value, string sign = "%")
    {
        return $"{value.RoundToInt()}{sign}";
    }
}
