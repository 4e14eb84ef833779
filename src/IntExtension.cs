/// <summary>
/// Modulo that stays non-negative for a positive m: -1 mod 3 gives 2.
/// </summary>
public static class IntExtension
{
    public static int ModAbs(this int x, int m)
    {
        return (x % m + m) % m;
    }
}
