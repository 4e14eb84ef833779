/*
 * Builds the glade layout of a map from JSON glade assets and writes it to the map model: a
 * resource grid, collected object sockets and per-glade generation records. Generate runs the
 * steps in a fixed order: every referenced asset is parsed in parallel and cached, the grid is set
 * to -1 on blocked fields and 0 elsewhere, the initial glade is placed as the single level-0
 * parent, and each level then places glades around every glade of the level before it. Placement
 * moves outward in square rings until the glade's core cells land in bounds, on sand or grass, and
 * off any earlier core. The resource grid is assigned to the map model only at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Generator
{
    public class GladesModelGenerator : Serviceable
    {
        private int Width => mapModel.Map.GetLength(0);
        private int Height => mapModel.Map.GetLength(1);

        private readonly MapModel mapModel;
        private readonly System.Random rng;
        private readonly GladeLevel[] injectedRules;
        private readonly BiomGenerationModel generationModel;
        private readonly GladePositionCalculator calculator = new();
        private readonly HashSet<Vector2Int> placedCores = new();
        /// <summary>
        /// Placed glade rectangles grouped by level; index 0 holds only the initial glade, and a
        /// level list is created once something at that level is placed with children allowed, or
        /// empty when that level is first read.
        /// </summary>
        private readonly List<List<RectInt>> placedGlades = new();

        /// <summary>
        /// Parsed glades by asset name, keeping only models that pass Fits; GetRandomPossibleGlade
        /// uses its keys as the candidate filter.
        /// </summary>
        private Dictionary<string, GladeModel> gladesCache = new();
        /// <summary>
        /// Reverse lookup from a model to its asset name, needed when a placed glade's generation
        /// record is built.
        /// </summary>
        private Dictionary<GladeModel, string> namesMap = new();
        /// <summary>
        /// Grid matching the map size: -1 for blocked fields, 0 for free fields, and a glade cell's
        /// level where a core cell was placed.
        /// </summary>
        private int[,] resources;
        private CancellationToken token;

        public GladesModelGenerator(MapModel mapModel, GladeLevel[] injectedRules,
            BiomGenerationModel generationModel, int seed, CancellationToken token)
        {
            this.mapModel = mapModel;
            this.injectedRules = injectedRules;
            this.generationModel = generationModel;
            rng = new System.Random(seed);
            this.token = token;
        }

        public async UniTask Generate()
        {
            // Assertions run only when DebugModes.Assertions is on; otherwise a bad model is not
            // caught here.
            ValidateModel();

            await LoadAllChunks();

            FillMap();
            SetInitialGlade();
            GenerateGlades();
            Finish();
        }

        private void ValidateModel()
        {
            if (!DebugModes.Assertions) return;
            Assert.IsTrue(generationModel.initialGlades.Length > 0, "[Gen] No initial glades!");
            Assert.IsFalse(generationModel.initialGlades.Any(asset => asset == null),
                "[Gen] One of the initial glades is null!");
            // Fails only when some parentLevel is greater than levels.Length.
            Assert.IsFalse(generationModel.extraIterations.Any(gi => gi.parentLevel > generationModel.levels.Length),
                "[Gen] Extra iterations have definition for level that does not exist in main iteration.");
        }

        private async UniTask LoadAllChunks()
        {
            // Collects each distinct asset referenced by main levels, extra iterations and
            // injected rules, so a shared asset is parsed once.
            HashSet<TextAsset> assets = new();
            foreach (GladeLevel rule in generationModel.levels)
                foreach (GladeChance chance in rule.glades)
                    if (!assets.Contains(chance.glade))
                        assets.Add(chance.glade);
            foreach (GladeIteration iteration in generationModel.extraIterations)
                foreach (GladeChance chance in iteration.iteration.glades)
                    if (!assets.Contains(chance.glade))
                        assets.Add(chance.glade);
            foreach (GladeLevel rule in injectedRules)
                foreach (GladeChance chance in rule.glades)
                    if (!assets.Contains(chance.glade))
                        assets.Add(chance.glade);
            KeyValuePair<string, GladeModel>[] results =
                await UniTask.WhenAll(assets.Select(text => Parse(text)));
            // Models that need grass are dropped when the map has no grass, so they can never be
            // drawn. ToDictionary throws if two assets share a name.
            gladesCache = results.Where(pair => Fits(pair.Value)).ToDictionary(p => p.Key, p => p.Value);
            namesMap = gladesCache.ToDictionary(p => p.Value, p => p.Key);
        }

        private bool Fits(TextAsset gladeAsset) => gladesCache.ContainsKey(gladeAsset.name);

        private bool Fits(GladeModel model)
        {
            if (model.requireGrass && FitnessService.NoGrassOnMap()) return false;
            return true;
        }

        private async UniTask<KeyValuePair<string, GladeModel>> Parse(TextAsset text)
        {
            string name = text.name;
            // The parse listens to the game-wide token, and AttachExternalCancellation also lets
            // this generator's own token end the wait.
            GladeModel newModel = await JSON.FromJsonAsync<GladeModel>(text.text, GameController.GetToken())
                .AttachExternalCancellation(token);
            return new KeyValuePair<string, GladeModel>(name, newModel);
        }

        private void FillMap()
        {
            resources = new int[Width, Height];
            for (int i = 0; i < Width; i++)
                for (int j = 0; j < Height; j++)
                    resources[i, j] = GetDefaultFor(i, j);
        }

        private int GetDefaultFor(int x, int y)
        {
            // Only sand and grass stay free (0); every other field type starts as -1 and can never
            // take a core cell.
            if (IsBlockedType(x, y)) return -1;
            return 0;
        }

        private void SetInitialGlade()
        {
            TextAsset asset = GetInitialGladeAsset();
            // The initial glade is parsed here on its own rather than taken from the cache, so its
            // name is added to namesMap by hand for its generation record.
            GladeModel glade = JSON.FromJson<GladeModel>(asset.text);
            Vector2Int position = mapModel.initialPositions.RandomElement(rng);
            namesMap.Add(glade, asset.name);
            mapModel.initialGladePos = position;
            // The starting position is the glade's corner plus its origin; a glade at (10, 12)
            // with origin (3, 4) gives (13, 16).
            mapModel.initialPos = position + glade.origin.Field;
            mapModel.hearthSocket = glade.hearth;
            mapModel.storageSocket = glade.storage;
            if (DebugModes.Assertions)
            {
                // The origin must be strictly positive on both axes, so an origin left at (0, 0)
                // fails this check.
                Assert.IsTrue(glade.origin.Field.x > 0 && glade.origin.Field.y > 0,
                    $"[Gen] Glade {asset.name} is set as initial but has no origin set!");
                Assert.IsTrue(CanPlaceGlade(glade, position),
                    $"[Gen] Can't place initial glade {asset.name} on position {position}");
            }

            PlaceGlade(glade, position, 0);
            // placedGlades is still empty here, so this creates level 0 and makes the initial
            // glade placedGlades[0][0], the parent GenerateGlades reads.
            AddToPlaced(glade, position, 0);
        }

        private TextAsset GetInitialGladeAsset()
        {
            // Priority: the debug glade in debug mode, then an effect replacement, then a random
            // pick from initialGlades.
            if (IsDebugMode && Build.debugInitialGlade != null) return Build.debugInitialGlade;
            if (EffectsService.InitialGladeReplacement.Value != null)
                return EffectsService.InitialGladeReplacement.Value;
            return generationModel.initialGlades.RandomElement(rng);
        }

        private void GenerateGlades()
        {
            // Injected rules go around the initial glade at level 1 with children kept, so they
            // become parents for the level-1 rule in the loop below.
            foreach (GladeLevel rule in injectedRules)
                PlaceGladesAround(placedGlades[0][0], rule, 1, true);
            for (int i = 0; i < generationModel.levels.Length; i++)
            {
                // A level that places nothing leaves the next index empty; it is created on read.
                foreach (RectInt parentGlade in GetPlacedAt(i))
                    PlaceGladesAround(parentGlade, generationModel.levels[i], i + 1, true);
            }

            // Extra iterations run after all main levels and keep no children, so they only add
            // glades and never grow any parent list.
            foreach (GladeIteration iteration in generationModel.extraIterations)
                foreach (RectInt parentGlade in GetPlacedAt(iteration.parentLevel))
                    PlaceGladesAround(parentGlade, iteration.iteration, iteration.parentLevel + 1, false);
        }

        private List<RectInt> GetPlacedAt(int level)
        {
            while (placedGlades.Count <= level) placedGlades.Add(new());
            return placedGlades[level];
        }

        private void PlaceGladesAround(RectInt parent, GladeLevel rule, int levelIndex, bool shouldHaveChildren)
        {
            // Each attempt uses up one of amount, whether the glade finds room or not, so fewer
            // glades than amount may appear.
            int amount = rule.amount.Random(rng);
            // Without initial angles the start is a whole degree from 0 to 359; rng.Next excludes
            // 360.
            float angle = rule.useInitialAngles ? rule.angleRange.Random(rng) : rng.Next(0, 360);
            while (amount > 0)
            {
                // The angle grows before each glade, so they step around the parent: from 90 with
                // steps of 60 the directions are 150, 210, 270.
                angle += rule.angleRange.Random(rng);
                Vector2 dir = DegreeToVector2(angle).normalized;
                TextAsset asset = GetRandomPossibleGlade(rule);
                // A null asset means no glade of the rule fits, and the remaining amount is
                // dropped.
                if (asset == null) break;
                GladeModel glade = GetGlade(asset);
                Vector2Int position = calculator.GetPosition(glade, parent, dir, GetOffset(dir, rule));
                TryPlacingGladeAroundInRing(levelIndex, shouldHaveChildren, glade, position);
                amount--;
            }
        }

        /// <summary>
        /// Fits(TextAsset) admits only assets whose parsed model passed the grass check and sits in
        /// gladesCache; null comes back when none qualify.
        /// </summary>
        private TextAsset GetRandomPossibleGlade(GladeLevel rule) => rule.glades.GetWeightedRandomOrDefault(Fits, rng);

        private void TryPlacingGladeAroundInRing(int levelIndex, bool shouldHaveChildren, GladeModel glade,
            Vector2Int basePosition)
        {
            if (DebugModes.DeepLogs)
                Log.Info($"[Gen] Try placing glade with {glade.relics.Count} relics on {basePosition}");
            int innerSize = 1;
            int outerSize = 20;
            int i = 0;
            // Ring size 0 tests the base position alone; ring s then tests the 8s cells on its
            // border, so up to 1521 positions are tried before the glade is skipped.
            for (int size = i; size < outerSize; size += innerSize)
            {
                for (int x = -size; x <= size; x++)
                {
                    for (int y = -size; y <= size; y++)
                    {
                        // Skips inner cells, since the smaller rings already tested them.
                        if (x != -size && x != size && y != -size && y != size) continue;
                        Vector2Int pos = basePosition + new Vector2Int(x, y);
                        if (TryPlacingGladeAround(levelIndex, shouldHaveChildren, glade, pos)) return;
                    }
                }
            }
        }

        private bool TryPlacingGladeAround(int levelIndex, bool shouldHaveChildren, GladeModel glade,
            Vector2Int basePosition)
        {
            if (CanPlaceGlade(glade, basePosition))
            {
                PlaceGlade(glade, basePosition, levelIndex);
                // Glades placed without children still fill the grid and add objects, but no later
                // level can use them as parents.
                if (shouldHaveChildren) AddToPlaced(glade, basePosition, levelIndex);
                return true;
            }

            return false;
        }

        private Vector2 GetOffset(Vector2 rawDir, GladeLevel level) =>
            rawDir * level.parentOffset.Random(rng) +
            new Vector2(
                level.randomXDeviation.Random(rng),
                level.randomYDeviation.Random(rng)
            );

        private void PlaceGlade(GladeModel glade, Vector2Int pos, int level)
        {
            Log.Info($"[Gen] Glade placed on {pos}");
            for (int x = 0; x < glade.Width; x++)
            {
                for (int y = 0; y < glade.Height; y++)
                {
                    // Only core cells write a level and claim the field; non-core cells change
                    // nothing, so neighbours may overlap them.
                    if (!glade.resources[x, y].core) continue;
                    PlaceGladeField(glade, new(pos.x + x, pos.y + y), x, y);
                }
            }

            // Objects are added for every placed glade, including ones that never become parents.
            AddAllObjects(glade, pos);
        }

        private void AddToPlaced(GladeModel glade, Vector2Int pos, int level)
        {
            // Appends at most one list, so level may be at most one past the last existing level;
            // the initial glade and the step-by-one level loop keep that true.
            if (placedGlades.Count <= level) placedGlades.Add(new());
            placedGlades[level].Add(new(pos.x, pos.y, glade.Width, glade.Height));
        }

        private void AddAllObjects(GladeModel glade, Vector2Int pos)
        {
            // Every socket list gets the result of Copy(pos) for each of the glade's sockets; the
            // later generators read these lists.
            foreach (DepositSocket socket in glade.deposits)
                mapModel.deposits.Add(socket.Copy(pos));
            foreach (SpringSocket socket in glade.springs)
                mapModel.springs.Add(socket.Copy(pos));
            foreach (OreSocket socket in glade.ore)
                mapModel.ore.Add(socket.Copy(pos));
            foreach (RewardSocket socket in glade.rewards)
                mapModel.rewards.Add(socket.Copy(pos));
            foreach (BuildingSocket socket in glade.buildings)
                mapModel.buildings.Add(socket.Copy(pos));
            foreach (RelicSocket socket in glade.relics)
                mapModel.relics.Add(socket.Copy(pos));
            foreach (LandPatchSocket socket in glade.landPatches)
                mapModel.landPatches.Add(socket.Copy(pos));
            mapModel.glades.Add(CreateGladeGenerationState(glade, pos));
        }

        private GladeGenerationState CreateGladeGenerationState(GladeModel glade, Vector2Int pos) =>
            new GladeGenerationState(namesMap[glade], GetGladeFields(glade, pos));

        private List<Vector2Int> GetGladeFields(GladeModel glade, Vector2Int pos)
        {
            List<Vector2Int> fieldList = new List<Vector2Int>();
            for (int x = 0; x < glade.Width; x++)
            {
                for (int y = 0; y < glade.Height; y++)
                {
                    // Collects the absolute map position of each cell whose resource satisfies
                    // IsNone().
                    if (!glade.resources[x, y].IsNone()) continue;
                    fieldList.Add(new Vector2Int(x, y) + pos);
                }
            }

            return fieldList;
        }

        private void PlaceGladeField(GladeModel glade, Vector2Int field, int x, int y)
        {
            resources[field.x, field.y] = glade.resources[x, y].level;
            placedCores.Add(field);
        }

        private bool CanPlaceGlade(GladeModel glade, Vector2Int pos)
        {
            // The first failing cell stops the scan and rejects the whole position.
            for (int x = 0; x < glade.resources.GetLength(0); x++)
                for (int y = 0; y < glade.resources.GetLength(1); y++)
                    if (!CanPlaceOn(glade.resources[x, y], pos.x + x, pos.y + y))
                        return false;

            return true;
        }

        private bool CanPlaceOn(GladeResource res, int x, int y)
        {
            // Non-core cells never block, even when they fall outside the map.
            if (!res.core) return true;
            if (!InBounds(x, y)) return false;
            // InBounds is checked first because IsBlockedType indexes the map without bounds
            // checks.
            if (IsBlockedType(x, y)) return false;
            if (placedCores.Contains(new(x, y))) return false;
            return true;
        }

        private GladeModel GetGlade(TextAsset asset) => gladesCache[asset.name];

        private bool IsBlockedType(int x, int y) =>
            mapModel.Map[x, y] != FieldType.Sand && mapModel.Map[x, y] != FieldType.Grass;

        public bool InBounds(int x, int y) => x >= 0 && y >= 0 && x < Width && y < Height;

        private void Finish()
        {
            // The grid reaches the map model only here, after all placement has finished.
            mapModel.Resources = resources;
        }

        /// <summary>
        /// Angle 0 points along +x and increases counter-clockwise; 90 degrees gives about (0, 1).
        /// </summary>
        public static Vector2 RadianToVector2(float radian) => new(Mathf.Cos(radian), Mathf.Sin(radian));
        public static Vector2 DegreeToVector2(float degree) => RadianToVector2(degree * Mathf.Deg2Rad);
    }
}
