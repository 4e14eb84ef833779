/*
 * Sends a bodiless POST for one queued request and resolves task with the reply parsed as T. The
 * base Send runs ExecuteSend once per attempt, each time with a fresh web request. Cancellation,
 * transport errors and non-success results escape as exceptions for the caller's retry handling.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services.Twitch.Networking
{
  public class TwitchEmptyPostRequest<T> : TwitchRequest
  {
    public readonly UniTaskCompletionSource<T> task;

    public TwitchEmptyPostRequest(string url, CancellationToken token) : base(url, token) {
      this.task = new UniTaskCompletionSource<T>();
    }

    protected override async UniTask ExecuteSend() {
      // Only the part before '?' is logged, so query parameters stay out of the log; ParseResponse
      // also masks the response body as "***".
      Log.Info($"[TW] (R{retries}) POST: {url.Split('?')[0]}");
      using (UnityWebRequest uwr = UnityWebRequest.Post(url, "")) {
        ApplyHeaders(uwr);

        try {
          await uwr.SendWebRequest().ToUniTask(cancellationToken: token);
        } catch (Exception e) {
          Log.Error($"[TW] (R{retries}) POST: {url.Split('?')[0]} failed: {e.Message}");
          throw;
        }

        if (uwr.result != UnityWebRequest.Result.Success) {
          throw new Exception($"[TW] ({uwr.responseCode}) {uwr.error}");
        }

        ParseResponse(uwr.downloadHandler.text);
      }
    }

    void ParseResponse(string text) {
      if (ShouldLogDebug) {
        Log.Info("[TW] " + url.Split('?')[0] + " response: ***");
      }
      task.TrySetResult(JSON.FromJson<T>(text));
    }

    public override void TrySetException(Exception e) {
      task.TrySetException(e);
    }
  }
}
