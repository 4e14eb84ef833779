// Stand-in for the engine (UnityEngine.Networking): UnityWebRequest makes its request with .NET's HttpClient;
// the operation completes on the first frame after the response (or the failure) has come. `hosts` plays the machine's
// hosts file: an address that the code names and that this machine answers (set by host/) goes there instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient();

        /// <summary>Addresses that this machine answers: a url that starts with a key goes to its value instead.</summary>
        public static readonly Dictionary<string, string> hosts = new Dictionary<string, string>();

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders;
        CancellationTokenSource m_Cancel;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                string.IsNullOrEmpty(postData) ? null : new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeURL(postData))));
            if (r.uploadHandler != null) r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent.");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var task = Send(m_Cancel.Token);
            // frames keep pace with real time while the request is in flight, so that it can come back
            m_Operation.Schedule(() => task.Wait(TimeSpan.FromSeconds(Time.Step)));
            return m_Operation;
        }

        async Task Send(CancellationToken ct)
        {
            try
            {
                var to = hosts.Where(h => url.StartsWith(h.Key)).Select(h => h.Value + url.Substring(h.Key.Length)).FirstOrDefault();
                using var message = new HttpRequestMessage(new HttpMethod(method), to ?? url);
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null)
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in m_Headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var response = await s_Client.SendAsync(message, ct).ConfigureAwait(false);
                var bytes = await response.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                m_ResponseHeaders = response.Headers.Concat(response.Content.Headers)
                    .GroupBy(h => h.Key).ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(h => h.Value)));
                downloadHandler?.Receive(bytes);
                if (response.IsSuccessStatusCode) result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = m_Aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.InnerException?.Message ?? e.Message;
            }
            isDone = true;
        }

        bool m_Aborted;
        public void Abort()
        {
            m_Aborted = true;
            m_Cancel?.Cancel();
        }

        public void Dispose()
        {
            m_Cancel?.Dispose();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public bool isDone { get; private set; }
        /// <summary>
        /// Always decoded as UTF-8 here, whereas the engine uses the charset named in the
        /// response's Content-Type and falls back to UTF-8.
        /// </summary>
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        internal virtual void Receive(byte[] bytes)
        {
            m_Data = bytes;
            isDone = true;
        }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored in this stub; in the engine, false gives a texture whose
        /// pixel data cannot be read from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        // images are not decoded here: the texture is a blank placeholder of the engine's default size
        public Texture2D texture => isDone ? new Texture2D(2, 2) { name = "downloaded" } : null;
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
