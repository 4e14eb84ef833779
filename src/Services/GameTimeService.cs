/*
 * Keeps the game's own scaled and unscaled clocks in saved engine state and advances them at the
 * end of every frame. Both clocks accumulate Unity's frame deltas, so after loading they continue
 * from the saved values rather than from Unity's time. ReactiveTime publishes the scaled clock
 * after each update.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
	public class GameTimeService : GameService, IGameTimeService
	{
		public ReactiveProperty<float> ReactiveTime { get; } = new();

		private EngineState EngineState => Serviceable.StateService.Engine;

		private MetaStats MetaStats => Serviceable.MetaStateService.Stats;

		public float Time => EngineState.time;
		public float UnscaledTime => EngineState.unscaledTime;
		public float DeltaTime => UnityEngine.Time.deltaTime;
		public float UnscaledDeltaTime => UnityEngine.Time.unscaledDeltaTime;
		/// <summary>
		/// Caps the time scale at 1: at 2x speed a 0.02 s frame gives 0.02, at 0.5x it gives 0.01.
		/// </summary>
		public float ClampedDeltaTime => UnscaledDeltaTime * Mathf.Clamp01(UnityEngine.Time.timeScale);

		protected override IService[] GetDependencies() => new IService[]
		{
			Serviceable.StateService,
		};

		protected override UniTask OnLoading()
		{
			EnsureStartTime();
			Serviceable.RXService.EveryEndOfFrame()
				.Subscribe(_ => UpdateTimes())
				.AddTo(destroyDisposables);
			return UniTask.CompletedTask;
		}

		private void EnsureStartTime()
		{
			// Zero counts as unset, so the start time is recorded once and kept for loaded games.
			if (EngineState.startTime == 0) {
				EngineState.startTime = Serviceable.TimeService.Time;
			}
		}

		private void UpdateTimes()
		{
			EngineState.time += DeltaTime;
			EngineState.unscaledTime += UnscaledDeltaTime;
			ReactiveTime.Value = Time;
		}
	}
}
