/*
 * Wraps UniTask delays, frame waits and predicate waits so that each one takes a cancellation
 * token. It also adds an extension that waits for an observable's first value and one that loads
 * an Addressables asset, turning any failure into AssetLoadingException.
 */
using System.Linq;
using System;
using System.Threading;
using UniRx;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Rendania {
  public static class Tasks {

    public static UniTask DelaySec(float sec, CancellationToken cancellationToken, bool ignoreTimeScale = true) {
      // Seconds become whole milliseconds by truncation, so 1.5 gives 1500 and 0.0009 gives 0. By
      // default Unity's time scale is ignored.
      return UniTask.Delay((int)(sec * 1000), ignoreTimeScale: ignoreTimeScale, cancellationToken: cancellationToken);
    }

    public static UniTask DelayFrame(int frames, CancellationToken cancellationToken) {
      return UniTask.DelayFrame(frames, cancellationToken: cancellationToken);
    }

    public static UniTask Yield(CancellationToken cancellationToken) {
      return UniTask.Yield(PlayerLoopTiming.Update, cancellationToken);
    }

    public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken) {
      return UniTask.WaitUntil(predicate, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Only the first value is observed, and the subscription is bound to owner's lifetime through
    /// AddTo. If owner is destroyed before a value arrives, the flag stays false and the wait ends
    /// only through cancellation.
    /// </summary>
    public static UniTask WaitForObservable<T>(this IObservable<T> observable, Component owner, CancellationToken cancellationToken) {
      var fired = false;
      observable.First().Subscribe(_ => { fired = true; }).AddTo(owner);
      return WaitUntil(() => fired, cancellationToken);
    }

    public static async UniTask<T> LoadAsync<T>(this AssetReference assetReference, CancellationToken token) {
      try {
        var assetRequest = assetReference.LoadAssetAsync<T>();
        await assetRequest.ToUniTask(cancellationToken: token);
        return assetRequest.Result;
      } catch (Exception e) {
        throw new AssetLoadingException("Failed to load addresable asset!", e);
      } finally {
        assetReference.ReleaseAsset();
      }
    }
  }
}
