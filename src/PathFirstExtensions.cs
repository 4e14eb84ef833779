using System.Collections.Generic;
using UnityEngine;

namespace MB
{
    /// <summary>
    /// EnsureComponent and EnsureArray with the path first, for the files that import this
    /// namespace. The value is always looked up again.
    /// </summary>
    public static class PathFirstExtensions
    {
        public static void EnsureComponent<T>(this MonoBehaviour owner, string path, out T result) where T : Component
        {
            owner.EnsureComponent(out result, path);
        }

        public static void EnsureArray<T>(this MonoBehaviour owner, string path, out List<T> result) where T : Component
        {
            owner.EnsureArray(out result, path);
        }
    }
}
