/*
 * Holds the state shared by every Twitch HTTP request: the target url, the cancellation token, the
 * headers, the attempt counter and the last error text. Send counts an attempt and runs the
 * subclass's ExecuteSend. With maxRetries at 2, a request gets two attempts before CanRetry turns
 * false, and ResetRetries grants both again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services.Twitch.Networking
{
  public abstract class TwitchRequest
  {
    public readonly string url;
    protected readonly CancellationToken token;
    const int maxRetries = 2;
    public int retries;
    readonly Dictionary<string, string> headers = new();
    public string error;

    protected bool ShouldLogDebug => Rendania.Controller.MainController.Instance.Settings.twitchConfig.ShouldLogDebug();

    public TwitchRequest(string url, CancellationToken token) {
      this.url = url;
      this.token = token;
    }

    public UniTask Send() {
      // Calling Send after both attempts are used fails this assertion, so callers check CanRetry
      // first.
      Assert.IsTrue(CanRetry());
      retries++;

      return ExecuteSend();
    }

    public void ResetRetries() => retries = 0;

    public bool CanRetry() => retries < maxRetries;

    public void SetHeader(string key, string value) {
      // Dictionary.Add throws on a repeated key, so each header can be set only once per request.
      headers.Add(key, value);
    }

    protected void ApplyHeaders(UnityWebRequest request) {
      if (ShouldLogDebug) {
        LogHeaders();
      }

      foreach (var header in headers) {
        request.SetRequestHeader(header.Key, header.Value);
      }
    }

    void LogHeaders() {
      Log.Info("==== [TW] HEADERS ====");
      foreach (var header in headers) {
        Log.Info("[TW] " + header.Key + " <=> " + (header.Key == "Authorization" ? "***" : header.Value));
      }
      Log.Info("==== END ====");
    }

    public abstract void TrySetException(Exception e);

    protected abstract UniTask ExecuteSend();
  }
}
