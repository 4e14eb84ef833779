/*
 * Loads a map definition from an addressable JSON asset, instantiates the map's terrain, and
 * resizes and scans the A* grid graph to the map's size. It then fills the game world state with
 * fields, natural resources and glade content. MapData points at the JSON and terrain assets, and
 * MapModel is the deserialized grid. The socket classes describe objects placed relative to a
 * glade and can be copied with an offset. MapGenerator needs CreateTerrain to run before
 * GenerateInitalMap, because parsing sets mapModel, width and height, which glade modelling, field
 * creation and every generator read. GenerateInitalMap then runs its steps in a fixed order: glade
 * modelling, initial positions, fields, and then each content generator.
 */
using Cysharp.Threading.Tasks;
using Rendania.Controller.Effects;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.World.Regions;
using Newtonsoft.Json;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace Rendania.Controller.Generator
{
    /// <summary>
    /// Asset that pairs a map's JSON grid with its terrain prefab; MapGenerator looks it up by the
    /// map name in the conditions.
    /// </summary>
    [CreateAssetMenu(menuName = "Rendania/Map Data")]
    public class MapData : SO, IModel
    {
        /// <summary>
        /// Text asset deserialized into MapModel by ParseModel; when DebugModes.Assertions is on, a
        /// missing key fails an assertion before loading.
        /// </summary>
        public AssetReference mapJson;
        /// <summary>
        /// Prefab instantiated by SetTerrain before the navigation graph is sized and scanned.
        /// </summary>
        public AssetReference terrain;
        public bool IsActive => isActive;
        /// <summary>
        /// Public backing field for IsActive, which is read-only.
        /// </summary>
        public bool isActive = true;
        public bool canBeDrawn = true;
    }
}

namespace Rendania.Controller.Generator
{
    public class MapModel
    {
        /// <summary>
        /// Field grid indexed [x, y]: GetLength(0) becomes the width and GetLength(1) the height in
        /// InitFields, and each cell seeds one FieldState.
        /// </summary>
        public FieldType[,] Map;
        public Vector2Int[] initialPositions;

        /// <summary>
        /// Fields marked JsonIgnore are not read from the map JSON, so they must be filled after
        /// parsing and before the initial map is generated. A negative Resources cell means the
        /// field gets no natural resource, and any other value means a resource is chosen by the
        /// biome rules.
        /// </summary>
        [JsonIgnore]
        public int[,] Resources;
        [JsonIgnore]
        public Vector2Int initialPos;
        /// <summary>
        /// Map position of the starting glade, added to the glade-relative storage and hearth
        /// socket fields to give map coordinates.
        /// </summary>
        [JsonIgnore]
        public Vector2Int initialGladePos;
        [JsonIgnore]
        public StorageSocket storageSocket;
        [JsonIgnore]
        public HearthSocket hearthSocket;
        [JsonIgnore]
        public List<DepositSocket> deposits = new();
        [JsonIgnore]
        public List<SpringSocket> springs = new();
        [JsonIgnore]
        public List<OreSocket> ore = new();
        [JsonIgnore]
        public List<RewardSocket> rewards = new();
        [JsonIgnore]
        public List<BuildingSocket> buildings = new();
        [JsonIgnore]
        public List<RelicSocket> relics = new();
        [JsonIgnore]
        public List<LandPatchSocket> landPatches = new();
        [JsonIgnore]
        public List<GladeGenerationState> glades = new();
    }

    /// <summary>
    /// Links a glade model name to the list of field positions the glade covers.
    /// </summary>
    public class GladeGenerationState
    {
        public string model;
        public List<Vector2Int> fields;

        public GladeGenerationState(string model, List<Vector2Int> fields)
        {
            this.model = model;
            this.fields = fields;
        }
    }

    /// <summary>
    /// Socket Field values are glade-relative. Copy returns a new socket moved by the offset, for
    /// example Field (2,3) with offset (10,20) gives (12,23), and keeps every other value
    /// unchanged.
    /// </summary>
    public class DepositSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Level { get; set; }
        public Vector2Int AmountRange { get; set; }
        public int Amount { get; set; }

        public DepositSocket Copy(Vector2Int fieldOffset)
        {
            return new DepositSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
                AmountRange = AmountRange,
                Amount = Amount,
            };
        }
    }

    public class SpringSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Level { get; set; }

        public SpringSocket Copy(Vector2Int fieldOffset)
        {
            return new SpringSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
            };
        }
    }

    public class OreSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Level { get; set; }
        public Vector2Int AmountRange { get; set; }
        public int Amount { get; set; }

        public OreSocket Copy(Vector2Int fieldOffset)
        {
            return new OreSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
                AmountRange = AmountRange,
                Amount = Amount,
            };
        }
    }

    public class RewardSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Level { get; set; }

        public RewardSocket Copy(Vector2Int fieldOffset)
        {
            return new RewardSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
            };
        }
    }

    public class BuildingSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Rotation { get; set; }
        public int Level { get; set; }

        public BuildingSocket Copy(Vector2Int fieldOffset)
        {
            return new BuildingSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
                Rotation = Rotation,
            };
        }
    }

    public class RelicSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => Level.ToString();

        public int Rotation { get; set; }
        public int Level { get; set; }

        public RelicSocket Copy(Vector2Int fieldOffset)
        {
            return new RelicSocket()
            {
                Field = Field + fieldOffset,
                Level = Level,
                Rotation = Rotation,
            };
        }
    }

    public class LandPatchSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        /// <summary>
        /// The label shows the patch size, because this socket has no level.
        /// </summary>
        public string Label => size.ToString();

        public Vector2Int size { get; set; }

        public LandPatchSocket Copy(Vector2Int fieldOffset)
        {
            return new LandPatchSocket()
            {
                Field = Field + fieldOffset,
                size = size,
            };
        }
    }

    public class HearthSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => "Hearth";

        public int Rotation { get; set; }

        /// <summary>
        /// The rotation comes from the argument, not from this socket's own Rotation; the same
        /// holds for StorageSocket and SealSocket.
        /// </summary>
        public HearthSocket Copy(Vector2Int fieldOffset, int rotation)
        {
            return new HearthSocket()
            {
                Field = Field + fieldOffset,
                Rotation = rotation,
            };
        }
    }

    public class StorageSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => "Storage";

        public int Rotation { get; set; }

        public StorageSocket Copy(Vector2Int fieldOffset, int rotation)
        {
            return new StorageSocket()
            {
                Field = Field + fieldOffset,
                Rotation = rotation,
            };
        }
    }

    public class SealSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => "Seal";

        public int Rotation { get; set; }

        public SealSocket Copy(Vector2Int fieldOffset, int rotation)
        {
            return new SealSocket()
            {
                Field = Field + fieldOffset,
                Rotation = rotation,
            };
        }
    }

    public class OriginSocket : IObjectSocket
    {
        public Vector2Int Field { get; set; }
        public string Label => "Origin";

        public OriginSocket Copy(Vector2Int fieldOffset)
        {
            return new OriginSocket()
            {
                Field = Field + fieldOffset,
            };
        }
    }

    /// <summary>
    /// Builds the terrain and the initial world state for one map, sharing mapModel, worldState,
    /// seed and the map size between its steps.
    /// </summary>
    public class MapGenerator : GameMB
    {
        /// <summary>
        /// Comes from worldState.origin, which SetUpInitialPosition sets. Resource distance checks
        /// use it, so the origin has to be set before natural resources are generated.
        /// </summary>
        public Vector2Int OriginPos => worldState.origin;

        MapModel mapModel;
        GameWorldState worldState;
        ConditionsState conditions;
        int seed;
        int width, height;
        /// <summary>
        /// Perlin offsets cached per resource name, so every field tested for the same resource
        /// samples one consistent noise field.
        /// </summary>
        readonly Dictionary<string, Vector2> offsets = new();
        /// <summary>
        /// Captured in Awake and used by CreateField when it yields between frames.
        /// </summary>
        CancellationToken destroyToken;

        void Awake()
        {
            destroyToken = GetDestroyToken();
        }

        /// <summary>
        /// Stores the state and conditions first, because GetMapModel reads conditions.mapName to
        /// pick the MapData.
        /// </summary>
        public async UniTask CreateTerrain(GameWorldState worldState, ConditionsState conditions)
        {
            this.worldState = worldState;
            this.conditions = conditions;
            await CreateTerrain(GetMapModel());
        }

        async UniTask CreateTerrain(MapData map)
        {
            Log.Info($"[Gen] Generate map {map.Name}");

            // Parsing must finish before terrain setup, because SetUpNavMesh sizes the graph from
            // the width and height that InitFields sets.
            await ParseModel(map);
            await SetUpTerrain(map);
        }

        async UniTask ParseModel(MapData mapData)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(mapData.mapJson.RuntimeKeyIsValid(), $"Map {mapData.Name} has no map json attached!");
                Assert.IsTrue(mapData.terrain.RuntimeKeyIsValid(), $"Map {mapData.Name} has no terrain attached!");
            }

            var textAsset = await Tasks.LoadAsync<TextAsset>(mapData.mapJson, GetDestroyToken());
            // Replaces any previous model with a new one, then reads its dimensions.
            mapModel = JSON.FromJson<MapModel>(textAsset.text);
            InitFields();
        }

        async UniTask ModelGlades()
        {
            // Extra glade request from the effects service, passed to the glade model generator
            // along with the biome generation settings and the seed.
            var forceADDanger = GameMB.EffectsService.GetExtraGlades();
            await new GladesModelGenerator(mapModel, forceADDanger, GameMB.BiomeService.Generation, seed, GetDestroyToken()).Generate();
        }

        MapData GetMapModel() => MB.Settings.GetMap(conditions.mapName);

        void InitFields()
        {
            width = mapModel.Map.GetLength(0);
            height = mapModel.Map.GetLength(1);
        }

        async UniTask SetUpTerrain(MapData mapData)
        {
            await SetTerrain(mapData);

            // Waits until an AstarPath instance is active, because SetUpNavMesh dereferences
            // AstarPath.active; the second wait lasts until scanning has ended.
            await UniTask.WaitUntil(NavMeshExisting, cancellationToken: GetDestroyToken());
            await SetUpNavMesh();

            await UniTask.WaitUntil(IsNavMeshReady, cancellationToken: GetDestroyToken());
        }

        async UniTask SetTerrain(MapData mapData)
        {
            var loadTerrain = mapData.terrain.InstantiateAsync();
            await loadTerrain;
        }

        async UniTask SetUpNavMesh()
        {
            // Takes the first graph as a GridGraph and centers it on the map with a node size of
            // 1. For example, a 70 by 50 map gives center (35, 0, 25), so the nodes cover x 0 to
            // 70 and z 0 to 50.
            var grid = (AstarPath.active.data.graphs[0] as GridGraph);
            grid.center = new Vector3(width / 2f, 0, height / 2f);
            grid.SetDimensions(width, height, 1f);
            await ScanGraphs().ToUniTask();
        }

        /// <summary>
        /// Steps through the ScanAsync enumerator one item per frame, so the scan is spread over
        /// frames and the awaiting task finishes when the enumerator ends.
        /// </summary>
        IEnumerator ScanGraphs()
        {
            foreach (var _ in AstarPath.active.ScanAsync())
                yield return null;
        }

        FieldState CreateFieldState(int x, int y) => new(new Vector2Int(x, y), mapModel.Map[x, y]);

        bool NavMeshExisting() => AstarPath.active != null;
        bool IsNavMeshReady() => !AstarPath.active.isScanning;

        /// <summary>
        /// Sets the state and seed before ModelGlades, which passes the seed to the glade model
        /// generator. SetUpInitialPosition then reads the initial positions and sockets from the
        /// model.
        /// </summary>
        public async UniTask GenerateInitalMap(GameWorldState state, int seed)
        {
            worldState = state;
            this.seed = seed;
            await ModelGlades();
            SetUpInitialPosition();
            await GenerateInitialMapObjects();
        }

        void SetUpInitialPosition()
        {
            worldState.origin = mapModel.initialPos;
            // Turns glade-relative socket positions into map positions, for example
            // initialGladePos (30,30) plus storage Field (2,1) gives (32,31).
            worldState.mainStorageField = mapModel.initialGladePos + mapModel.storageSocket.Field;
            worldState.mainStorageRotation = mapModel.storageSocket.Rotation;
            worldState.mainHearthField = mapModel.initialGladePos + mapModel.hearthSocket.Field;
            worldState.mainHearthRotation = mapModel.hearthSocket.Rotation;
        }

        async UniTask GenerateInitialMapObjects()
        {
            // Yields once before work starts, then builds fields before anything that places
            // content on them. GenerateGlades runs last and replaces worldState.glades.
            await Tasks.Yield(GetDestroyToken());
            await GenerateFields();
            GenerateLandPatches();
            GenerateOre();
            GenerateNaturalResources();
            GenerateResourcesDeposits();
            GenerateSprings();
            GenerateGladesRewards();
            GenerateGladesBuildings();
            GenerateGladesRelics();
            GenerateGlades();
        }

        async UniTask GenerateFields()
        {
            // Allocates a new field grid of the map size, then fills it column by column.
            worldState.fields = new(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    await CreateField(x, y);
        }

        async UniTask CreateField(int x, int y)
        {
            // Yields only when the frame's time budget is already used, so large maps spread field
            // creation over several frames.
            if (MB.TimeService.HasExceededFrameTime)
                await Tasks.Yield(destroyToken);
            worldState.fields.Set(x, y, CreateFieldState(x, y));
        }

        void GenerateNaturalResources()
        {
            // Visits every cell, and only cells with a non-negative Resources value get a natural
            // resource state keyed by their position.
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    if (mapModel.Resources[x, y] >= 0)
                        SetNaturalResource(new Vector2Int(x, y), GetResourceOrEmpty(x, y));
        }

        NaturalResourceModel GetResourceOrEmpty(int x, int y)
        {
            if (mapModel.Resources[x, y] < 0)
                return null;
            return GetResourceFor(x, y);
        }

        /// <summary>
        /// Checks rules from the last to the first and returns the first that passes, so later
        /// rules take priority. If none pass, rules[0] is the default, and an empty rules array
        /// throws.
        /// </summary>
        NaturalResourceModel GetResourceFor(int x, int y)
        {
            var rules = GameMB.Biome.mapResources.resourcesRules;
            for (int i = rules.Length - 1; i >= 0; i--)
            {
                if (CanSpawnResource(rules[i], x, y))
                    return rules[i].Value;
            }
            return rules[0].Value;
        }

        bool CanSpawnResource(NaturalResourceRule rule, int x, int y)
        {
            // A rule passes only when the field is at least minDistanceFromOrigin from the origin
            // and the Perlin sample at the rule's offset reaches generationTreshold.
            var hasMinDistance = GetDistanceFromCenter(x, y) >= rule.minDistanceFromOrigin;
            var hasPerlin = Controllers.Generator.Perlin.GetPerlin(x, y, GetOffsetFor(rule), rule.horizontalDistribution, rule.verticalDistribution) >= rule.generationTreshold;
            return hasMinDistance && hasPerlin;
        }

        Vector2 GetOffsetFor(NaturalResourceRule rule)
        {
            // Creates the offset on first use for each resource name and reuses it afterwards, so
            // rules that share a resource name share one offset.
            if (!offsets.ContainsKey(rule.resource.Name))
                offsets.Add(rule.resource.Name, Controllers.Generator.Perlin.GenerateOffsets());

            return offsets[rule.resource.Name];
        }

        void SetNaturalResource(Vector2Int position, NaturalResourceModel model)
        {
            worldState.naturalResources[position] = CreateNaturalResourceState(position, model);
        }

        /// <summary>
        /// The new state starts with the model's full charge count and stores the model by name.
        /// </summary>
        NaturalResourceState CreateNaturalResourceState(Vector2Int position, NaturalResourceModel model) => new()
        {
            position = position,
            chargesLeft = model.charges,
            model = model.Name,
        };

        void GenerateGlades()
        {
            worldState.glades = new GladesGenerator(mapModel).Generate();
        }

        void GenerateResourcesDeposits()
        {
            // Each content generator gets the parsed model, the world state, its biome settings
            // and the shared seed.
            new GladesDepositsGenerator(mapModel, worldState, GameMB.Biome.gladesDeposits, seed).GenerateResourcesDeposits();
        }

        void GenerateSprings()
        {
            new GladeSpringsGenerator(mapModel, worldState, GameMB.Biome.gladesSprings, seed).GenerateSprings();
        }

        void GenerateOre()
        {
            new GladesOreGenerator(mapModel, worldState, GameMB.Biome.oreDeposits, seed).GenerateOre();
        }

        void GenerateGladesRewards()
        {
            new GladesRewardsGenerator(mapModel, worldState, GameMB.Biome.gladesRewards, seed).GenerateGladesRewards();
        }

        void GenerateGladesBuildings()
        {
            new GladeBuildingsGenerator(mapModel, worldState, GameMB.Biome.gladesBuildings, seed).GenerateGladesBuildings();
        }

        void GenerateGladesRelics()
        {
            new GladeRelicsGenerator(mapModel, worldState, GameMB.Biome.gladesRelics, seed).GenerateGladesRelics();
        }

        void GenerateLandPatches()
        {
            new LandPatchGenerator(mapModel, worldState, GameMB.Biome.landPatches, seed).GenerateLandPatches();
        }

        float GetDistanceFromCenter(int x, int y) => GetDistanceFromCenter(new(x, y));
        float GetDistanceFromCenter(Vector2Int pos) => Vector2Int.Distance(pos, OriginPos);
    }
}
