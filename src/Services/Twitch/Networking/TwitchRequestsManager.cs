/*
 * Drives queued Twitch requests from a per-frame update. New requests start at once, are retried
 * while attempts remain, and go to a failure queue once their attempts are used up. A queued
 * failure publishes one TwitchErrorTask through the shared ErrorTask property, and processing
 * waits until that task's completion source finishes. A Retry decision requeues every failed
 * request with fresh attempts; any other decision fails all pending requests with cancellation and
 * calls the logout callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services.Twitch.Networking
{
  public class TwitchRequestsManager : Serviceable
  {
    readonly Queue<TwitchRequest> toSend = new();
    readonly Queue<TwitchRequest> failedRequests = new();
    readonly ReactiveProperty<TwitchErrorTask> ErrorTask;
    readonly Action logoutCallback;
    readonly CompositeDisposable destroyDisposables;

    public TwitchRequestsManager(CompositeDisposable destroyDisposables, ReactiveProperty<TwitchErrorTask> ErrorTask, Action logoutCallback) {
      this.destroyDisposables = destroyDisposables;
      this.ErrorTask = ErrorTask;
      this.logoutCallback = logoutCallback;
      PrepareRoutine();
    }

    void PrepareRoutine() {
      RXService.EveryUpdate()
          .Subscribe(_ => UpdateRequests())
          .AddTo(destroyDisposables);
    }

    public void Enqueue(TwitchRequest request) {
      toSend.Enqueue(request);
    }

    // !!! UPDATE LOOP !!!
    void UpdateRequests() {
      UpdateActiveRequests();
      UpdateFailedRequests();
    }

    void UpdateActiveRequests() {
      while (toSend.Count > 0) {
        // Each dequeued request starts without being awaited, so all queued requests run at the
        // same time.
        Send(toSend.Dequeue()).Forget();
      }
    }

    void UpdateFailedRequests() {
      // While a decision is pending, no new error task is raised; failures keep piling up and are
      // resolved together.
      if (ErrorTask.Value != null) {
        return;
      }

      if (failedRequests.Count == 0) {
        return;
      }

      TwitchRequest request = failedRequests.Peek();
      ErrorTask.Value = CreateErrorTask(request.error);
      HandleErrorDecision().Forget();
    }

    async UniTask HandleErrorDecision() {
      // decision is read only after completionSource completes, so it has to be set before that
      // completion.
      await ErrorTask.Value.completionSource.Task;

      if (ErrorTask.Value.decision == TwitchErrorDecision.Retry) {
        while (failedRequests.Count > 0) {
          TwitchRequest request = failedRequests.Dequeue();
          request.ResetRetries();
          toSend.Enqueue(request);
        }
        ErrorTask.Value = null;
        return;
      }

      StopAllRequests();
      ErrorTask.Value = null;
      logoutCallback();
    }

    void StopAllRequests() {
      OperationCanceledException exception = new OperationCanceledException();
      foreach (var toExecute in toSend) {
        toExecute.TrySetException(exception);
      }
      foreach (var toRetry in failedRequests) {
        toRetry.TrySetException(exception);
      }
      toSend.Clear();
      failedRequests.Clear();
    }

    async UniTaskVoid Send(TwitchRequest request) {
      try {
        await request.Send();
      } catch (Exception e) {
        // Cancellation is passed straight to the request's task and is never retried or reported
        // as an error.
        if (e is OperationCanceledException) {
          request.TrySetException(e);
          return;
        }
        if (request.CanRetry()) {
          Send(request).Forget();
        } else {
          Log.Exception(e);
          request.error = e.Message;
          // The request's task stays pending here, and its caller keeps waiting until the error
          // decision requeues or cancels the request.
          failedRequests.Enqueue(request);
        }
      }
    }

    TwitchErrorTask CreateErrorTask(string error) {
      return new TwitchErrorTask {
        error = error,
        completionSource = new UniTaskCompletionSource(),
      };
    }
  }

  public class TwitchErrorTask
  {
    public UniTaskCompletionSource completionSource;
    public TwitchErrorDecision decision;
    public string error;
  }
}
