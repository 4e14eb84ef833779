/*
 * Declares the container for world-map services: one read-only getter per service, a Loaded flag,
 * and the calls that create, asynchronously load and destroy them.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.Narration;
using System;

namespace Rendania.Services.World {
	/// <summary>
	/// World-level counterpart of IMetaServices; the getters are set by CreateServices.
	/// </summary>
	public interface IWorldServices {
		bool Loaded { get; }
		INarrationBlackboardService NarrationBlackboardService { get; }
		INarrationService NarrationService { get; }
		IWorldMapService WorldMapService { get; }
		IWorldBlackboardService WorldBlackboardService { get; }
		IWorldCalendarService WorldCalendarService { get; }
		ICapitalService CapitalService { get; }
		IWorldTutorialService WorldTutorialService { get; }
		IWorldTimeService WorldTimeService { get; }
		IWorldPathfindingService WorldPathfindingService { get; }
		/// <summary>
		/// The pool getter is typed by the general IPoolService, not by a world-specific interface.
		/// </summary>
		IPoolService WorldPoolService { get; }
		IWorldInputService WorldInputService { get; }
		IWorldPollsService WorldPollsService { get; }
		IWorldEmbarkService WorldEmbarkService { get; }
		IWorldAnalyticsService WorldAnalyticsService { get; }
		IWorldSealsService WorldSealsService { get; }
		ICycleEffectsService CycleEffectsService { get; }
		ICyclePerksService CyclePerksService { get; }
		void CreateServices();
		/// <summary>
		/// Returns a UniTask, so callers can await the load.
		/// </summary>
		UniTask Load();
		/// <summary>
		/// Takes a plain Action, with no arguments and no result.
		/// </summary>
		void AddLoadingCallback(Action callback);
		void Destroy();
	}
}
