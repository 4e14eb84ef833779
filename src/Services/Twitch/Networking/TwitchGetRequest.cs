/*
 * Performs a GET for one queued request and resolves task with the JSON reply parsed as T. Each
 * ExecuteSend call builds a new web request with the stored headers. Cancellation, transport
 * failure, a non-success result or a parse error all escape as exceptions, so the manager can
 * retry the request or fault task.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services.Twitch.Networking
{
  public class TwitchGetRequest<T> : TwitchRequest
  {
    public readonly UniTaskCompletionSource<T> task;

    public TwitchGetRequest(string url, CancellationToken token) : base(url, token) {
      this.task = new UniTaskCompletionSource<T>();
    }

    protected override async UniTask ExecuteSend() {
      Log.Info($"[TW] (R{retries}) GET: {url}");
      using (UnityWebRequest uwr = UnityWebRequest.Get(url)) {
        ApplyHeaders(uwr);

        try {
          await uwr.SendWebRequest().ToUniTask(cancellationToken: token);
        } catch (Exception e) {
          Log.Error($"[TW] (R{retries}) GET: {url} failed: {e.Message}");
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
        Log.Info("[TW] " + url + " response: " + text);
      }
      // TrySetResult leaves task unchanged if TrySetException already completed it, so a late
      // success cannot replace a cancellation.
      task.TrySetResult(JSON.FromJson<T>(text));
    }

    public override void TrySetException(Exception e) {
      task.TrySetException(e);
    }
  }
}
