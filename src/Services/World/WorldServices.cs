/*
 * Holds the world-level services in one list, loads them together through ServicesLoader and then
 * runs the callbacks queued by AddLoadingCallback, with its own Loaded flag. CreateServices has to
 * fill the list before Load, because the loader waits only on listed services and an empty list
 * finishes at once. Destroy calls OnDestroy on each service in the order the services were
 * created.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.Narration;
using System;
using System.Collections.Generic;

namespace Rendania.Services.World {
	public class WorldServices : IWorldServices {
		public bool Loaded { get; private set; }
		/// <summary>
		/// Unlike the other properties, these two have protected setters, so a subclass can assign
		/// the narration services.
		/// </summary>
		public INarrationBlackboardService NarrationBlackboardService { get; protected set; }
		public INarrationService NarrationService { get; protected set; }
		public IWorldMapService WorldMapService { get; private set; }
		public IWorldBlackboardService WorldBlackboardService { get; private set; }
		public IWorldCalendarService WorldCalendarService { get; private set; }
		public ICapitalService CapitalService { get; private set; }
		public IWorldTutorialService WorldTutorialService { get; private set; }
		public IWorldTimeService WorldTimeService { get; private set; }
		public IWorldPathfindingService WorldPathfindingService { get; private set; }
		public IPoolService WorldPoolService { get; private set; }
		public IWorldInputService WorldInputService { get; private set; }
		public IWorldPollsService WorldPollsService { get; private set; }
		public IWorldEmbarkService WorldEmbarkService { get; private set; }
		public IWorldAnalyticsService WorldAnalyticsService { get; private set; }
		public IWorldSealsService WorldSealsService { get; private set; }
		public ICycleEffectsService CycleEffectsService { get; private set; }
		public ICyclePerksService CyclePerksService { get; private set; }

		/// <summary>
		/// Callbacks registered before loading ends; LoadingCompleted invokes them together.
		/// </summary>
		private Action loadingCallback;
		
		private readonly List<IService> allServices = new();

		/// <summary>
		/// Every created service is appended to allServices; that list drives both loading and
		/// OnDestroy, and its order is the creation order below.
		/// </summary>
		public void CreateServices() {
			WorldMapService = new WorldMapService();
			allServices.Add(WorldMapService);

			WorldBlackboardService = new WorldBlackboardService();
			allServices.Add(WorldBlackboardService);

			WorldCalendarService = new WorldCalendarService();
			allServices.Add(WorldCalendarService);
			
			CapitalService = new CapitalService();
			allServices.Add(CapitalService);

			WorldTutorialService = new WorldTutorialService();
			allServices.Add(WorldTutorialService);

			WorldTimeService = new WorldTimeService();
			allServices.Add(WorldTimeService);

			WorldPathfindingService = new WorldPathfindingService();
			allServices.Add(WorldPathfindingService);

			WorldPoolService = new PoolService();
			allServices.Add(WorldPoolService);

			WorldInputService = new WorldInputService();
			allServices.Add(WorldInputService);

			WorldPollsService = new WorldPollsService();
			allServices.Add(WorldPollsService);

			WorldEmbarkService = new WorldEmbarkService();
			allServices.Add(WorldEmbarkService);

			WorldAnalyticsService = new WorldAnalyticsService();
			allServices.Add(WorldAnalyticsService);

			WorldSealsService = new WorldSealsService();
			allServices.Add(WorldSealsService);

			CycleEffectsService = new CycleEffectsService();
			allServices.Add(CycleEffectsService);

			CyclePerksService = new CyclePerksService();
			allServices.Add(CyclePerksService);

			NarrationBlackboardService = new NarrationBlackboardService();
			allServices.Add(NarrationBlackboardService);

			NarrationService = new NarrationService();
			allServices.Add(NarrationService);
		}

		public async UniTask Load() {
			// Returns after every world service reports Loaded, then marks this group loaded.
			await new ServicesLoader(allServices).Load();
			LoadingCompleted();
		}

		public void LoadingCompleted() {
			Log.Info("[Loading] World Services loading completed!");
			Loaded = true;
			loadingCallback?.Invoke();
		}

		/// <summary>
		/// If loading has already finished, the callback runs synchronously and is not stored;
		/// otherwise it waits in loadingCallback for LoadingCompleted.
		/// </summary>
		public void AddLoadingCallback(Action callback) {
			if (Loaded) {
				callback();
				return;
			}

			loadingCallback += callback;
		}

		/// <summary>
		/// Calls OnDestroy on each service in creation order; the list itself is kept.
		/// </summary>
		public void Destroy() => allServices.ForEach(s => s.OnDestroy());
	}
}
