/// <summary>
/// Extension wrappers for the string null-or-empty and null-or-whitespace tests; they also work
/// when called on a null reference.
/// </summary>
public static class StringExtensions
{
    public static bool IsNotNone(this string str)
    {
        return !string.IsNullOrEmpty(str);
    }

    public static bool IsNone(this string str)
    {
        return string.IsNullOrEmpty(str);
    }
    
    public static bool IsNullOrWhiteSpace(this string str)
    {
        return string.IsNullOrWhiteSpace(str);
    }
}
