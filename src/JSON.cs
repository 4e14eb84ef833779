using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;

namespace Rendania
{
    /// <summary>
    /// Json.NET with the settings the saves use (JsonIO): loops are skipped rather than thrown,
    /// which also covers engine vectors whose properties return vectors.
    /// </summary>
    public static class JSON
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        /// <summary>
        /// Parses on the thread pool and comes back to the main thread before returning, so large
        /// files do not stall a frame; the token cancels the wait.
        /// </summary>
        public static UniTask<T> FromJsonAsync<T>(string json, CancellationToken token)
        {
            return UniTask.RunOnThreadPool(() => FromJson<T>(json), true, token);
        }
    }
}
