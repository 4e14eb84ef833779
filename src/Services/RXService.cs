/*
 * Wraps UniRx timing observables behind IRXService and sends unobserved UniTask exceptions to the
 * game log. The constructor hooks the UniTaskScheduler event and OnDestroy unhooks it.
 * FocusOnAsyncExceptions and ReleaseOnAsyncExceptions switch the scheduler's log level between
 * Exception and the starting level, Warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using Observable = UniRx.Observable;

namespace Rendania.Services {
    /// <summary>
    /// Preserve keeps Unity's code stripping from removing this class.
    /// </summary>
    [Preserve]
    public class RXService : Service, IRXService {

        public RXService() {
            UniTaskScheduler.UnobservedExceptionWriteLogType = LogType.Warning;
            UniTaskScheduler.UnobservedTaskException += LogException;
        }

        public override void OnDestroy() {
            UniTaskScheduler.UnobservedTaskException -= LogException;
        }

        public IObservable<long> EveryUpdate() => Observable.EveryUpdate();
        public IObservable<long> EveryEndOfFrame() => Observable.EveryEndOfFrame();
        public IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) => Observable.FromCoroutine(coroutine);

        public IObservable<long> TimerFrame(int frames) => Observable.TimerFrame(frames);

        /// <summary>
        /// With ignoreTimeScale set, the main-thread scheduler that runs on unscaled time is used,
        /// so the timer still fires while Time.timeScale is 0.
        /// </summary>
        public IObservable<long> Timer(float seconds, bool ignoreTimeScale = false) =>
            Observable.Timer(
                TimeSpan.FromSeconds(seconds),
                ignoreTimeScale ? UniRx.Scheduler.MainThreadIgnoreTimeScale : UniRx.Scheduler.MainThread
            );

        public IObservable<long> Interval(float seconds, bool ignoreTimeScale = false) =>
            Observable.Interval(
                TimeSpan.FromSeconds(seconds),
                ignoreTimeScale ? UniRx.Scheduler.MainThreadIgnoreTimeScale : UniRx.Scheduler.MainThread
            );

        /// <summary>
        /// Only one level is unwrapped: the inner exception is logged in place of its wrapper, and
        /// any deeper nesting stays inside it.
        /// </summary>
        void LogException(Exception exception) {
            if (exception.InnerException != null) {
                LogEx(exception.InnerException);
                return;
            }
            LogEx(exception);
        }

        void LogEx(Exception e) {
            // A GameStoppedException is dropped without being logged.
            if (e is GameStoppedException) {
                return;
            }
            Log.Exception(e);
        }

        public void FocusOnAsyncExceptions() {
            UniTaskScheduler.UnobservedExceptionWriteLogType = LogType.Exception;
        }

        public void ReleaseOnAsyncExceptions() {
            UniTaskScheduler.UnobservedExceptionWriteLogType = LogType.Warning;
        }

    }
}
