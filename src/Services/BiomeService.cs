/*
 * Picks the current biome and difficulty from the state's conditions, caches the per-difficulty
 * settings and blueprints derived from them, then loads the biome's graphics config
 * asynchronously. OnLoading needs its steps in this order: the biome must be cached before
 * difficulty data is looked up. Afterwards the map generation can be replaced by a non-null
 * override from the effects service.
 */
using Cysharp.Threading.Tasks;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services
{
    public class BiomeService : GameService, IBiomeService
    {
        public BiomeModel CurrentBiome { get; private set; }
        public BiomeGraphicsConfig Graphics { get; private set; }
        public DifficultyModel Difficulty { get; private set; }
        public BiomeOrdersConfig Orders { get; private set; }
        public BiomGenerationModel Generation { get; private set; }
        public HostilityDifficulty Hostility { get; private set; }
        public BiomeBlueprintsConfig Blueprints { get; private set; }
        public BiomeReputationConfig Reputation { get; private set; }
        public int DifficultyIndex { get; private set; }


        /// <summary>
        /// The biome, difficulty and blueprints are all picked from the state service's conditions,
        /// so it is declared as a dependency.
        /// </summary>
        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.StateService,
        };

        protected override async UniTask OnLoading()
        {
            CacheBiome();
            CacheCommonProperties();
            CacheConditionsConfigs();
            PrepareForEvents();
            await LoadConfigs();
        }


        private void CacheBiome()
        {
            CurrentBiome = GetCurrentBiom();
        }

        private void CacheCommonProperties()
        {
            Difficulty = Serviceable.Settings.GetDifficulty(Serviceable.StateService.Conditions.difficulty);
            DifficultyIndex = Difficulty.index;
            Orders = GetBiomeDifficultyData().orders;
            Generation = GetBiomeDifficultyData().generation;
            Hostility = GetBiomeDifficultyData().hostility;
            Reputation = GetBiomeDifficultyData().reputation;
        }

        private void CacheConditionsConfigs()
        {
            Blueprints = Serviceable.Settings.GetBlueprintsConfig(Serviceable.StateService.Conditions.blueprintsConfig);
        }


        private void PrepareForEvents()
        {
            // A non-null override replaces the generation chosen in CacheCommonProperties. Null
            // values are dropped instead of reverting to that value.
            Serviceable.EffectsService.MapGenerationOverride
                .Where(mg => mg != null)
                .Subscribe(mg => Generation = mg)
                .AddTo(destroyDisposables);
        }


        /// <summary>
        /// Reads CurrentBiome and Difficulty, so it is valid only after CacheBiome and the first
        /// line of CacheCommonProperties have run.
        /// </summary>
        private BiomeDifficultyData GetBiomeDifficultyData()
        {
            return CurrentBiome.difficulty.GetDataFor(Difficulty);
        }

        private async UniTask LoadConfigs()
        {
            // Awaited last, so every other property is already set while the graphics load is
            // pending.
            Graphics = await Tasks.LoadAsync<BiomeGraphicsConfig>(CurrentBiome.graphics, DestroyToken);
        }

        private BiomeModel GetCurrentBiom()
        {
            return Serviceable.Settings.GetBiome(Serviceable.StateService.Conditions.biomeName);
        }
    }
}
