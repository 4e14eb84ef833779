using System;

namespace Rendania
{
    /// <summary>
    /// Wraps any failure of an asset load; the controllers show the validation popup and rethrow
    /// nested.
    /// </summary>
    public class AssetLoadingException : Exception
    {
        public readonly Exception nested;

        public AssetLoadingException(string message, Exception nested) : base(message, nested)
        {
            this.nested = nested;
        }
    }
}
