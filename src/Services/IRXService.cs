/*
 * Declares reactive timing sources: per-frame and end-of-frame ticks, coroutine-backed
 * observables, frame and second timers and intervals, and a pair of async-exception calls.
 */
using System;
using System.Collections;

namespace Rendania.Services {
	public interface IRXService : IService {
		IObservable<long> EveryUpdate();
		IObservable<long> EveryEndOfFrame();
		IObservable<T> FromCoroutine<T>( Func<IObserver<T>, IEnumerator> coroutine );
		IObservable<long> TimerFrame( int frames );
		IObservable<long> Timer( float seconds, bool ignoreTimeScale = false );
		IObservable<long> Interval( float seconds, bool ignoreTimeScale = false );
		void FocusOnAsyncExceptions();
		void ReleaseOnAsyncExceptions();
	}
}
