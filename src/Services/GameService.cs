/*
 * Base for in-game services that lets them register work to run once game services finish loading,
 * including per-frame or interval update loops that run only while the game is active.
 */
using System;
using UniRx;

namespace Rendania.Services
{
	public interface IGameService : IService
	{
	}

	public abstract class GameService : Service, IGameService
	{
		protected void AddServicesLoadingCallback(Action callback)
		{
			Serviceable.GameServices.AddLoadingCallback(callback);
		}

		public void SetUpUpdate(Action updateMethod)
		{
			AddServicesLoadingCallback(updateMethod);
			// updateMethod runs once at load, then every frame while the game is active, until the
			// service's disposables are released.
			AddServicesLoadingCallback(() =>
			{
				Serviceable.RXService.EveryUpdate()
					.Where(_ => Serviceable.IsGameActive)
					.Subscribe(updateMethod)
					.AddTo(destroyDisposables);
			});
		}

		public void SetUpSlowUpdate(Action updateMethod, float interval = 0.1f, bool ignoreTimeScale = false)
		{
			AddServicesLoadingCallback(updateMethod);
			AddServicesLoadingCallback(() =>
			{
				Serviceable.RXService.Interval(interval, ignoreTimeScale)
					.Where(_ => Serviceable.IsGameActive)
					.Subscribe(updateMethod)
					.AddTo(destroyDisposables);
			});
		}
	}
}
