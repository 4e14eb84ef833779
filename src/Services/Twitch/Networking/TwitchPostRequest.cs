/*
 * Sends a JSON POST and resolves task with the reply parsed as T. The body is serialised once in
 * the constructor and reused by every attempt, so later changes to the passed object are not sent.
 * Each attempt builds its own request with a raw UTF-8 upload and a buffered download, and
 * failures surface as exceptions for the manager's retry handling.
 */
using System;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services.Twitch.Networking
{
  public class TwitchPostRequest<T> : TwitchRequest
  {
    public readonly UniTaskCompletionSource<T> task;
    readonly string bodyJson;

    public TwitchPostRequest(string url, object bodyObject, CancellationToken token) : base(url, token) {
      bodyJson = JSON.ToJson(bodyObject);
      this.task = new UniTaskCompletionSource<T>();
    }

    protected override async UniTask ExecuteSend() {
      Log.Info($"[TW] (R{retries}) POST: {url}");
      if (ShouldLogDebug) {
        Log.Info("[TW] " + url + " BODY: " + bodyJson);
      }

      using (UnityWebRequest uwr = new UnityWebRequest(url, "POST")) {
        uwr.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyJson));
        // A request made with this constructor has no download handler, and downloadHandler.text
        // is read after the send, so the buffer must be attached here.
        uwr.downloadHandler = new DownloadHandlerBuffer();
        ApplyHeaders(uwr);

        try {
          await uwr.SendWebRequest().ToUniTask(cancellationToken: token);
        } catch (Exception e) {
          Log.Error($"[TW] (R{retries}) POST: {url} failed: {e.Message}");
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
      task.TrySetResult(JSON.FromJson<T>(text));
    }

    public override void TrySetException(Exception e) {
      task.TrySetException(e);
    }
  }
}
