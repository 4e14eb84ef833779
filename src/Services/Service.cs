/*
 * Gives every service a one-shot asynchronous load: Load records that loading began, takes the
 * subclass's dependency list, waits until each dependency reports Loaded, runs the subclass's
 * OnLoading hook, then marks itself loaded and runs queued callbacks. A cancellation token source
 * and a CompositeDisposable tie subclass work to the service's lifetime. OnDestroy cancels and
 * disposes both, and ResetDisposables swaps in fresh ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

namespace Rendania.Services
{
  public abstract class Service : Serviceable, IService
  {
    public bool Loaded { get; private set; }
    public bool LoadingStarted { get; private set; }

    /// <summary>
    /// Reads the current source on each access, so a token taken before ResetDisposables stays
    /// cancelled while later reads get the new one.
    /// </summary>
    protected CancellationToken DestroyToken => destroyCancellationSource.Token;

    readonly List<Action> loadingCallbacks = new List<Action>();

    protected CancellationTokenSource destroyCancellationSource = new CancellationTokenSource();
    protected CompositeDisposable destroyDisposables = new CompositeDisposable();

    IService[] dependencies;

    public virtual void OnDestroy()
    {
      Log.Info($"[Quit] Service On Destroy - {GetType().Name}");

      destroyCancellationSource.Cancel();
      destroyDisposables.Dispose();

      Log.Info($"[Quit] Service On Destroy - {GetType().Name} - Completed");
    }

    /// <summary>
    /// Can only wait for <see cref="IMetaService"/>s dependencies.
    /// Game services are initialized only when the game starts.
    /// So they don't really live long enough to wait for each other.
    /// Game scope is not accessible in meta scope.
    /// </summary>
    protected virtual IService[] GetDependencies() => new IService[0];

    protected virtual UniTask OnLoading() => UniTask.CompletedTask;

    public async UniTask Load()
    {
      // Load is meant to run once per instance; with assertions on, a second call fails here.
      if (DebugModes.Assertions)
      {
        Assert.IsFalse(Loaded);
        Assert.IsFalse(LoadingStarted);
      }

      try
      {
        LoadingStarted = true;

        CacheDependencies();
        await WaitForDependencies();
        await ExecuteLoad();
      }
      catch (Exception e)
      {
        // A cancelled dependency wait ends quietly with LoadingStarted true and Loaded false, so
        // queued callbacks are not run.
        if (e is OperationCanceledException)
          return;

        Log.Exception(e);
      }
    }

    async UniTask WaitForDependencies()
    {
      // WaitUntil re-checks the predicate each player-loop frame until all dependencies are loaded
      // or the Controller token is cancelled.
      await UniTask.WaitUntil(AreDependenciesLoaded, cancellationToken: Controller.GetToken());
    }

    async UniTask ExecuteLoad()
    {
      var startTime = DateTime.UtcNow;

      Log.Info($"[Loading] Start: {GetType().Name}");
      await OnLoading();
      Log.Info($"[Loading] Finished: {GetType().Name} in {(DateTime.UtcNow - startTime).TotalMilliseconds} ms");

      LoadingFinished();
    }

    void LoadingFinished()
    {
      // Loaded is set before callbacks run, so a callback added from inside one runs at once
      // instead of being queued.
      Loaded = true;

      // Working on a copy and clearing first lets callbacks add or remove entries without
      // disturbing the loop.
      var callbacks = new List<Action>(loadingCallbacks);
      loadingCallbacks.Clear();

      callbacks.ForEach(action => action());
    }

    public void AddLoadingCallback(Action action)
    {
      if (Loaded && action != null)
      {
        action();
        return;
      }

      loadingCallbacks.Add(action);
    }

    public void RemoveLoadingCallback(Action action)
    {
      loadingCallbacks.Remove(action);
    }

    bool AreDependenciesLoaded() => dependencies.All(s => s.Loaded);

    void CacheDependencies() => dependencies = GetDependencies();

    protected void ResetDisposables()
    {
      destroyCancellationSource.Cancel();
      destroyCancellationSource = new CancellationTokenSource();

      destroyDisposables.Dispose();
      destroyDisposables = new CompositeDisposable();
    }
  }
}
