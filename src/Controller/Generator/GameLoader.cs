/*
 * Builds the playable world, either from a fresh set of meta conditions or from a saved game, once
 * the meta controller is ready. A new game copies the meta conditions into a new GameState, seeds
 * the random generators, generates terrain and map, creates the field grid, places the main
 * storage and hearth, records the seal, and then spawns every world object and actor from the
 * state. A load reads the state from the save and runs the same terrain, field and spawn steps,
 * without map generation or seeding. Both paths share the state and worldParent fields. Any
 * failure shows an error popup and is rethrown.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Carts;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.MapObjects;
using Rendania.WorldMap;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.View;
using QFSW.QC.Utilities;

namespace Rendania.Controller.Generator
{
    public class GameLoader : GameMB
    {
        /// <summary>
        /// Builds terrain on both paths; it generates the initial map only for a new game.
        /// </summary>
        public MapGenerator mapGenerator;
        /// <summary>
        /// One instance is made for each field state in the world.
        /// </summary>
        public Field fieldsPrefab;

        /// <summary>
        /// Root created by PrepareWorldParent. Fields, natural resources, ore, deposits and springs
        /// are parented to it. Buildings and actors are created without a parent.
        /// </summary>
        Transform worldParent;
        /// <summary>
        /// Set by CreateNewState or LoadState and then injected into StateService. Every Create
        /// step reads from this object.
        /// </summary>
        GameState state;

        /// <summary>
        /// Evaluated on every access rather than cached.
        /// </summary>
        MetaConditionsState MetaConditions => MB.MetaStateService.GameConditions;


        void Awake()
        {
            // SetUp asks GameSaveService which path to take, and a new game reads meta state, so
            // both must wait for the meta controller.
            CallWhenMetaControllerReady(SetUp);
        }

        void SetUp()
        {
            // Both paths are fire-and-forget. Their exceptions surface only through the rethrow in
            // their catch blocks.
            if (MB.GameSaveService.IsNewGame())
                TryStartNewGame().Forget();
            else
                TryLoadGame().Forget();
        }

        async UniTaskVoid TryStartNewGame()
        {
            try
            {
                await StartNewGame();
            }
            catch (AssetLoadingException e)
            {
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Validation);
                throw e.nested;
            }
            catch
            {
                // `throw;` keeps the original stack trace. An OperationCanceledException raised
                // for a corrupted save also lands in this branch of TryLoadGame.
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Loading);
                throw;
            }
        }

        async UniTaskVoid TryLoadGame()
        {
            try
            {
                // Only the load path enables this. The finally block releases it whether loading
                // succeeds or throws.
                MB.RXService.FocusOnAsyncExceptions();

                await LoadGame();
            }
            catch (AssetLoadingException e)
            {
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Validation);
                throw e.nested;
            }
            catch
            {
                MB.Controller.ShowErrorPopup(ErrorPopupMode.Loading);
                throw;
            }
            finally
            {
                MB.RXService.ReleaseOnAsyncExceptions();
            }
        }

        async UniTask StartNewGame()
        {
            // Conditions must exist before CreateNewState copies them. The state is injected
            // before any world object is built so that services can see it. The seed is set before
            // generation so terrain, map and random prefab choices follow from the seed.
            EnsureConditions();
            CreateNewState();
            InjectState();

            PrepareWorldParent();
            SetSeed();

            await mapGenerator.CreateTerrain(state.world, state.conditions);
            await mapGenerator.GenerateInitalMap(state.world, state.conditions.seed);
            // Fields are created after map generation because they are built from
            // state.world.fields.
            await CreateFields();
            // The main storage and hearth are created here for a new game, which is why
            // CreateBuildings skips storages, hearths and seals when isNew is true.
            GenerateInitialBuildings();
            CheckForSeal();
            await CreateFromState(isNew: true);

            // Runs after every seeded step. It reseeds only Unity's global Random, so later
            // gameplay randomness no longer follows the map seed. The map generation random stays
            // as it was.
            RemoveSeed();
            MarkAsCompleted();

            Log.Info("[Loading] Creating new game completed.");
        }

        async UniTask LoadGame()
        {
            // A null save aborts here with an exception, before the state is injected.
            await LoadState();
            InjectState();

            PrepareWorldParent();

            // No seeding and no map generation here, because the world already exists in the
            // loaded state.
            await mapGenerator.CreateTerrain(state.world, state.conditions);
            await CreateFields();
            await CreateFromState(isNew: false);

            MarkAsCompleted();

            Log.Info("[Loading] Loading from save completed.");
        }

        /// <summary>
        /// Order: natural resources, ore, deposits, springs, buildings, then actors last. Each step
        /// first yields a frame.
        /// </summary>
        async UniTask CreateFromState(bool isNew)
        {
            await CreateNaturalResources();
            await CreateAllOre();
            await CreateResourcesDeposits();
            await CreateSprings();
            await CreateBuildings(isNew);
            await CreateActors();
        }

        async UniTask CreateFields()
        {
            // Spreads the load across frames, and the yield is cancelled if this object is
            // destroyed.
            await Tasks.Yield(GetDestroyToken());

            // The grid takes its size from the saved width and height. Each field is placed at its
            // own position, and the grid is handed to MapService only once it is complete.
            var fields = new Map<Field>(state.world.fields.width, state.world.fields.height);
            foreach (var f in state.world.fields.objects)
                CreateField(f, fields);

            MapService.SetNewGrid(fields);
        }

        void CreateField(FieldState state, Map<Field> fields)
        {
            var field = Instantiate(fieldsPrefab, worldParent);
            field.SetUp(state);
            fields.Set(state.position.x, state.position.y, field);
        }

        async UniTask CreateNaturalResources()
        {
            await Tasks.Yield(GetDestroyToken());

            foreach (var res in state.world.naturalResources.Values)
                CreateNaturalResource(res);
        }

        void CreateNaturalResource(NaturalResourceState state)
        {
            var prefabs = GetPrefabFor(state);
            Instantiate(prefabs, worldParent).SetUp(state);
        }

        /// <summary>
        /// A missing or out-of-range index is replaced by a random index and written back into the
        /// state so it persists. For example, with 3 prefabs, -1 or 5 becomes a random value from 0
        /// to 2.
        /// </summary>
        NaturalResource GetPrefabFor(NaturalResourceState state)
        {
            var prefabs = MB.Settings.GetNaturalResource(state.model).prefabs;

            // Assign models here if never was assigned. (save from previous version mostly)
            if (state.prefabIndex < 0 || state.prefabIndex >= prefabs.Length)
                state.prefabIndex = ArrayShuffler.RandomIndex(prefabs, MapGenerationService.MapRandom);

            return prefabs[state.prefabIndex];
        }

        async UniTask CreateAllOre()
        {
            await Tasks.Yield(GetDestroyToken());

            foreach (var ore in StateService.World.ore.Values)
                CreateOre(ore);
        }

        void CreateOre(OreState state)
        {
            // Ore has no stored prefab index. Its prefab comes straight from the ore model.
            Instantiate(MB.Settings.GetOre(state.model).prefab, worldParent).SetUp(state);
        }

        async UniTask CreateResourcesDeposits()
        {
            await Tasks.Yield(GetDestroyToken());

            foreach (var node in state.world.resourcesDeposits.Values)
                CreateResourcesDeposit(node);
        }

        void CreateResourcesDeposit(ResourceDepositState state)
        {
            try
            {
                // The prefab is picked at random each time and is not stored in the state.
                // Exceptions are caught per deposit: the model, position and glade are logged, and
                // the remaining deposits are still created.
                var node = ArrayShuffler.RandomElement(MB.Settings.GetResourceDeposit(state.model).prefabs, MapGenerationService.MapRandom);
                Instantiate(node, worldParent).SetUp(state);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Log.Error($"Problem with node {state.model} on field {state.position} that is part of glade {GladesService.GetDebugGladeName(state.position)}");
            }
        }

        async UniTask CreateSprings()
        {
            await Tasks.Yield(GetDestroyToken());

            foreach (var node in state.world.springs.Values)
                CreateSpring(node);
        }

        void CreateSpring(SpringState state)
        {
            try
            {
                // Same per-node pattern as deposits. A random prefab is picked each time, and a
                // failing spring is logged without stopping the others.
                var node = ArrayShuffler.RandomElement(MB.Settings.GetSpring(state.model).prefabs, MapGenerationService.MapRandom);
                Instantiate(node, worldParent).SetUp(state);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Log.Error($"Problem with node {state.model} on field {state.position} that is part of glade {GladesService.GetDebugGladeName(state.position)}");
            }
        }

        async UniTask CreateBuildings(bool isNew)
        {
            await Tasks.Yield(GetDestroyToken());

            // storage and hearth needed for save compatibility
            if (!isNew)
                foreach (var building in state.buildings.storages)
                    CreateStorage(building);

            // A frame is yielded between the save-only groups. The remaining building types below
            // are created on both paths, in a fixed order, without further yields.
            await Tasks.Yield(GetDestroyToken());

            if (!isNew)
                foreach (var building in state.buildings.hearths)
                    CreateHearth(building);

            await Tasks.Yield(GetDestroyToken());

            if (!isNew)
                foreach (var building in state.buildings.seals)
                    CreateSeal(building);

            await Tasks.Yield(GetDestroyToken());

            foreach (var building in state.buildings.houses)
                CreateHouse(building);

            foreach (var building in state.buildings.roads)
                CreateRoad(building);

            foreach (var building in state.buildings.decorations)
                CreateDecoration(building);

            foreach (var building in state.buildings.farms)
                CreateFarm(building);

            foreach (var building in state.buildings.farmfields)
                CreateFarmfield(building);
            
            foreach (var building in state.buildings.gathererHuts)
                CreateGathererHut(building);

            foreach (var building in state.buildings.camps)
                CreateCamp(building);

            foreach (var building in state.buildings.mines)
                CreateMine(building);

            foreach (var building in state.buildings.workshops)
                CreateWorkshop(building);

            foreach (var building in state.buildings.institutions)
                CreateInstitution(building);

            foreach (var b in state.buildings.tradingPosts)
                CreateTradingPost(b);

            foreach (var building in state.buildings.collectors)
                CreateCollector(building);

            foreach (var building in state.buildings.altars)
                CreateAltar(building);

            foreach (var building in state.buildings.blightPosts)
                CreateBlightPost(building);

            foreach (var building in state.buildings.hydrants)
                CreateHydrant(building);

            foreach (var building in state.buildings.relics)
                CreateRelic(building);

            foreach (var building in state.buildings.extractors)
                CreateExtractor(building);

            foreach (var building in state.buildings.rainCatchers)
                CreateRainCatcher(building);

            foreach (var building in state.buildings.shrines)
                CreateShrine(building);
        }

        void CreateStorage(StorageState state)
        {
            // Every Create method for a building follows this pattern. It looks up the model by
            // name, casts it with `as`, instantiates the model's prefab without a parent, and
            // calls Restore with the model and the state. If the name resolves to another model
            // type, the cast gives null and reading prefab throws.
            var model = MB.Settings.GetBuilding(state.model) as StorageModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateHearth(HearthState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as HearthModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateSeal(SealState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as SealModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateHouse(HouseState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as HouseModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateRoad(RoadState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as RoadModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateDecoration(DecorationState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as DecorationModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateFarm(FarmState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as FarmModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateFarmfield(FarmfieldState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as FarmfieldModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateGathererHut(GathererHutState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as GathererHutModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateCamp(CampState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as CampModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateMine(MineState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as MineModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateWorkshop(WorkshopState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as WorkshopModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateInstitution(InstitutionState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as InstitutionModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateTradingPost(TradingPostState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as TradingPostModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateCollector(CollectorState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as CollectorModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateAltar(AltarState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as AltarModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateBlightPost(BlightPostState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as BlightPostModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateHydrant(HydrantState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as HydrantModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateRelic(RelicState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as RelicModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateExtractor(ExtractorState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as ExtractorModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateRainCatcher(RainCatcherState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as RainCatcherModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        void CreateShrine(ShrineState state)
        {
            var model = MB.Settings.GetBuilding(state.model) as ShrineModel;
            var building = Instantiate(model.prefab);
            building.Restore(model, state);
        }

        async UniTask CreateActors()
        {
            await Tasks.Yield(GetDestroyToken());

            // Villagers are created before carts, and both after all buildings.
            foreach (var a in state.actors.villagers)
                CreateVillager(a);

            foreach (var a in state.actors.carts)
                CreateCart(a);
        }

        void CreateVillager(VillagerState state)
        {
            // The prefab is chosen by the race model and the sex flag.
            var villager = MB.Settings.GetRace(state.race).GetPrefabFor(state.isMale);
            Instantiate(villager).Restore(state);
        }

        void CreateCart(CartState state)
        {
            var cart = MB.Settings.GetCart(state.model).prefab;
            Instantiate(cart).Restore(state);
        }

        void SetSeed()
        {
            // Unity's global Random and the map generation random are seeded with the same value.
            UnityEngine.Random.InitState(state.conditions.seed);
            MapGenerationService.InitRandom(state.conditions.seed);
        }

        void RemoveSeed()
        {
            UnityEngine.Random.InitState(Environment.TickCount);
        }

        void GenerateInitialBuildings()
        {
            // The main storage and then the main hearth are created as completed buildings, at the
            // fields and rotations stored in the world state. The camera is then moved to the
            // world origin.
            new BuildingCreator().CreateCompletedBuilding(
                Biome.mainStorage,
                state.world.mainStorageField,
                state.world.mainStorageRotation);
            new BuildingCreator().CreateCompletedBuilding(
                Biome.mainHearth,
                state.world.mainHearthField,
                state.world.mainHearthRotation);
            GameController.CameraController.transform.position = state.world.origin.ToWorld();
        }

        void CheckForSeal()
        {
            // If no seal exists, nothing changes. Otherwise the glade object is renamed to the
            // difficulty's in-game seal name and its field is recorded in the world state.
            var seal = FindSeal();
            if (seal == null)
                return;

            seal.name = MB.Settings.GetDifficulty(state.conditions.difficulty).inGameSeal.Name;
            state.world.sealField = seal.field;
        }

        GladeObjectState FindSeal()
        {
            // Returns the first glade building whose model is a SealModel, scanning glades in
            // order.
            foreach (var glade in state.world.glades)
                foreach (var building in glade.buildings)
                    if (MB.Settings.GetBuilding(building.name) is SealModel)
                        return building;

            // With assertions enabled, a missing seal is accepted only when the biome is not
            // sealed.
            if (DebugModes.Assertions)
                Assert.IsFalse(GameSealService.IsSealedBiome(), "Can't find sael on any of the glades!");
            return null;
        }

        void PrepareWorldParent()
        {
            // Each call creates a new root object. Each path calls this once.
            worldParent = new GameObject("World").transform;
        }

        void MarkAsCompleted()
        {
            // Runs last, after every object and actor exists.
            GameServices.MapGenerationService.SetMapGenerated();
        }

        async UniTask LoadState()
        {
            var state = await MB.GameSaveService.LoadState();
            this.state = state;

            if (this.state == null)
                ReactToCorruptedSave();
        }

        void ReactToCorruptedSave()
        {
            // The menu load starts without being awaited. The exception that follows stops the
            // rest of the load sequence.
            MB.Controller.LoadMenu().Forget();
            throw new OperationCanceledException();
        }

        void EnsureConditions()
        {
            // Fallback conditions are created when there are no meta conditions or their biome is
            // none.
            if (MetaConditions == null || MetaConditions.biome.IsNone())
                new FallbackGameConditionsCreator().CreateConditions();
        }

        void CreateNewState()
        {
            // The version and conditions go into the new game state. The support code and run
            // rewards are written to meta state instead.
            state = new GameState();
            SaveVersion();
            SaveSupportCode();
            SaveRunRewards();
            SetUpInitialState();
        }

        void SetUpInitialState()
        {
            Log.Info($"[Gen] Biom: {MetaConditions.biome}  Map: {MetaConditions.map} Seed: {MetaConditions.seed}");

            state.conditions.bonusPreparationPointsUsed = MB.WorldStateService.CycleConditions.bonusPreparationPointsUsed;
            state.conditions.isTutorial = MetaConditions.isTutorial;
            state.conditions.seed = MetaConditions.seed;
            state.conditions.mapName = MetaConditions.map;
            state.conditions.biomeName = MetaConditions.biome;
            state.conditions.worldMapField = MetaConditions.worldField;
            state.conditions.difficulty = MetaConditions.difficulty;
            state.conditions.blueprintsConfig = MetaConditions.blueprintsConfig;
            state.conditions.isBlightActive = MetaConditions.isBlightActive;
            state.conditions.blightFootprintRate = MetaConditions.blightFootprintRate;
            state.conditions.blightCorruptionRate = MetaConditions.blightCorruptionRate;
            state.conditions.isDailyChallange = MetaConditions.isDailyChallange;
            state.conditions.isCustomGame = MetaConditions.isCustomGame;
            state.conditions.tradeTowns = MetaConditions.tradeTowns.Duplicate();
            state.conditions.earlyEffects = MetaConditions.earlyEffects.Duplicate();
            state.conditions.lateEffects = MetaConditions.lateEffects.Duplicate();
            state.conditions.rewards = MetaConditions.rewards.Duplicate();
            state.conditions.embarkGoods = MetaConditions.embarkGoods.Duplicate();
            state.conditions.effectsToRecord = MetaConditions.effectsToRecord.Duplicate();
            state.conditions.embarkPointsUsed = MetaConditions.embarkPointsUsed;
            state.conditions.reputationToWin = MetaConditions.reputationToWin;
            state.conditions.reputationPenaltyToLoose = MetaConditions.reputationPenaltyToLoose;
            state.conditions.reputationPenaltyPerSec = MetaConditions.reputationPenaltyPerSec;
            state.conditions.drizzleDuration = MetaConditions.drizzleDuration;
            state.conditions.clearanceDuration = MetaConditions.clearanceDuration;
            state.conditions.stormDuration = MetaConditions.stormDuration;
            state.conditions.seasonalEffects = MetaConditions.seasonalEffects;
            state.conditions.positiveSeasonalEffectsAmount = MetaConditions.positiveSeasonalEffectsAmount;
            state.conditions.negativeSeasonalEffectsAmount = MetaConditions.negativeSeasonalEffectsAmount;
            // The number of cornerstone rerolls comes from meta perks, not from the conditions.
            state.gameplay.cornerstonesRerollsLeft = MB.MetaStateService.Perks.bonusCornerstonesRerolls;
            // Races are resolved to their models, sorted by each model's order, and stored by
            // name.
            state.conditions.races = MetaConditions.races
                .Select(r => MB.Settings.GetRace(r))
                .OrderBy(r => r.order)
                .Select(r => r.Name)
                .ToList();
            // Revealed races drop repeats, but initialVillagers keeps them. For example, villagers
            // [A, A, B] give revealed races [A, B] and initial villagers [A, A, B].
            state.conditions.revealedRaces = MetaConditions.initialVillagers.Distinct().ToList();
            state.conditions.initialVillagers = MetaConditions.initialVillagers.ToList();

            state.prefs.autoCollectTradeRoutes = MB.ClientPrefsService.AutoCollectTradeRoutes.Value;
            // Allowed fuels are the burnable goods that the client prefs allow by default, sorted
            // by good order.
            state.prefs.allowedFuels = MB.Settings.Goods
                .Where(g => g.canBeBurned && MB.ClientPrefsService.FuelAllowedByDefault.Contains(g.Name))
                .OrderBy(g => g.order)
                .Select(g => g.Name)
                .ToList();
            // Every burnable good starts with priority 0. ToDictionary throws if two goods share a
            // name.
            state.prefs.fuelsPriority = MB.Settings.Goods
                .Where(g => g.canBeBurned)
                .ToDictionary(
                    g => g.Name,
                    g => 0
                );
        }

        void SaveVersion()
        {
            // Stores the running application version in the new state.
            state.version = Application.version;
        }

        void SaveSupportCode()
        {
            MB.MetaStateService.SavesSupport.gameSupportCode = MB.Settings.savesSupportConfig.currentGameCode;
        }

        void SaveRunRewards()
        {
            MB.MetaStateService.SavesSupport.currentRunRewards = MetaConditions.rewards;
        }

        private void InjectState()
        {
            // Must run before any world object is created, because the objects read the game state
            // through StateService.
            StateService.InjectState(state);
        }
    }
}
