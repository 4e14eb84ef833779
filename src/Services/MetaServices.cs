/*
 * Builds the fixed set of meta-level services, keeps each one both in a typed property and in one
 * shared list, and drives their loading and teardown together. CreateServices has to run before
 * Load, because Load hands that list to ServicesLoader. When loading ends, Loaded becomes true and
 * queued init callbacks fire, while callbacks added later run at once. Destroy calls OnDestroy on
 * the services in creation order.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Meta;
using Cysharp.Threading.Tasks;

namespace Rendania.Services
{
    public class MetaServices : IMetaServices
    {
        /// <summary>
        /// Holds every service created in CreateServices, in creation order; Load and Destroy both
        /// walk this list.
        /// </summary>
        private readonly List<IService> allServices = new();
        /// <summary>
        /// Multicast delegate of callbacks queued by AddInitCallback before loading finished,
        /// invoked by LoadingCompleted.
        /// </summary>
        private Action loadingCallback;

        public bool Loaded { get; private set; }

        public IMetaStateService MetaStateService { get; private set; }
        public IAnalyticsService AnalyticsService { get; private set; }
        public IGameSaveService GameSaveService { get; private set; }
        public IMetaPerksService MetaPerksService { get; private set; }
        public IMetaConditionsService MetaConditionsService { get; private set; }
        public IMetaEconomyService MetaEconomyService { get; private set; }
        public ITutorialService TutorialService { get; private set; }
        public IWorldStateService WorldStateService { get; private set; }
        public IGoalsService GoalsService { get; private set; }
        public ISavesSupportService SavesSupportService { get; private set; }
        public IStaticRecipesService StaticRecipesService { get; private set; }
        public IIdentityService IdentityService { get; private set; }
        public IDailyService DailyService { get; private set; }
        public IAchivsService AchivsService { get; private set; }
        public ICustomGamesService CustomGamesService { get; private set; }
        public IIronmanService IronmanService { get; private set; }

        /// <summary>
        /// Each service is exposed through its interface property and also appended to allServices;
        /// a second call would append another full set while the properties point only at the
        /// newest.
        /// </summary>
        public void CreateServices()
        {
            MetaStateService = new MetaStateService();
            allServices.Add(MetaStateService);

            AnalyticsService = new AnalyticsService();
            allServices.Add(AnalyticsService);

            GameSaveService = new GameSaveService();
            allServices.Add(GameSaveService);

            MetaPerksService = new MetaPerksService();
            allServices.Add(MetaPerksService);

            MetaConditionsService = new MetaConditionsService();
            allServices.Add(MetaConditionsService);

            MetaEconomyService = new MetaEconomyService();
            allServices.Add(MetaEconomyService);

            TutorialService = new TutorialService();
            allServices.Add(TutorialService);

            WorldStateService = new WorldStateService();
            allServices.Add(WorldStateService);

            GoalsService = new GoalsService();
            allServices.Add(GoalsService);

            SavesSupportService = new SavesSupportService();
            allServices.Add(SavesSupportService);

            StaticRecipesService = new StaticRecipesService();
            allServices.Add(StaticRecipesService);

            // IdentityService is filled by AWS.CognitoService, not by a same-named class.
            IdentityService = new AWS.CognitoService();
            allServices.Add(IdentityService);

            DailyService = new DailyService();
            allServices.Add(DailyService);

            AchivsService = new AchivsService();
            allServices.Add(AchivsService);

            CustomGamesService = new CustomGamesService();
            allServices.Add(CustomGamesService);

            IronmanService = new IronmanService();
            allServices.Add(IronmanService);
        }

        /// <summary>
        /// Awaits ServicesLoader over the whole list before marking completion; if loading throws,
        /// LoadingCompleted is not reached and queued callbacks stay pending.
        /// </summary>
        public async UniTask Load()
        {
            await new ServicesLoader(allServices).Load();
            LoadingCompleted();
        }

        /// <summary>
        /// loadingCallback is not cleared here, so calling this public method again would invoke
        /// every queued callback again.
        /// </summary>
        public void LoadingCompleted()
        {
            Log.Info("[Loading] Meta Services loading completed!", null);
            Loaded = true;
            loadingCallback?.Invoke();
        }

        /// <summary>
        /// Callers arriving after loading run synchronously right here; earlier ones are chained
        /// onto loadingCallback.
        /// </summary>
        public void AddInitCallback(Action callback)
        {
            if (Loaded)
            {
                callback.Invoke();
                return;
            }

            loadingCallback += callback;
        }

        public void Destroy()
        {
            allServices.ForEach(s => s.OnDestroy());
        }
    }
}
