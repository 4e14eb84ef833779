/*
 * Builds a new hex world map from a seed and returns its fields, seals, world events and modifiers
 * as dictionaries keyed by cube coordinates. GenerateNewMap runs a fixed pipeline: place the
 * capital, fill the hexagon with default fields, paint noise biomes, place seals and paint their
 * surroundings, then scatter events and modifiers. Every step reads and writes the same four
 * dictionaries, so later steps see what earlier ones placed. The seeded System.Random is shared
 * with WorldSealsGenerator. Unity's global Random is seeded for the duration of the run and
 * reseeded from the tick count afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Controllers.Generator;
using Rendania.Model;
using Rendania.Services;
using Rendania.WorldMap.Model;
using UnityEngine;
using Perlin = Rendania.Controllers.Generator.Perlin;
using Random = UnityEngine.Random;

namespace Rendania.WorldMap.Controllers.Generator
{
    public class WorldGenerator : Serviceable
    {
        /// <summary>
        /// Origin of the cube grid. IsCapital and the distance checks measure from this point.
        /// </summary>
        public static readonly Vector3Int CapitalPos = Vector3Int.zero;

        readonly WorldGenerationModel model;
        readonly Vector3Int mapSize;
        /// <summary>
        /// One generator shared by the shuffles, amount rolls and seal picks. The order of those
        /// calls decides the map a given seed produces.
        /// </summary>
        readonly System.Random rng;
        readonly int seed;

        WorldConfig Config => Settings.worldConfig;

        readonly Dictionary<Vector3Int, WorldFieldState> fields = new();
        readonly Dictionary<Vector3Int, WorldSealState> seals = new();
        readonly Dictionary<Vector3Int, WorldModifierState> modifiers = new();
        readonly Dictionary<Vector3Int, WorldEventState> events = new();
        /// <summary>
        /// Per-biome noise offsets, keyed by biome name and filled lazily by GetOffsetFor.
        /// </summary>
        readonly Dictionary<string, Vector2> offsets = new();

        public WorldGenerator(WorldGenerationModel model, int seed)
        {
            this.model = model;
            mapSize = new Vector3Int(model.size, model.size, model.size);
            this.seed = seed;
            rng = new System.Random(seed);
        }

        /// <summary>
        /// The order matters. GenerateCapital runs before GenerateClearMap so CreateDefaultField
        /// skips the capital cell. Seals are placed before events and modifiers because
        /// CanHaveObject keeps objects more than two cells from any seal. Events run before
        /// modifiers, so modifiers avoid event cells and their neighbours.
        /// </summary>
        public WorldGenerationResult GenerateNewMap()
        {
            Log.Info($"[Map Gen] Generate map from seed: {seed}");
            InjectSeed();
            GenerateCapital();
            GenerateClearMap();
            GenerateBiomes();
            GenerateSeals();
            GenerateSealsBiomes();
            GenerateWorldEvents();
            GenerateModifiers();
            RestoreSeed();
            return CreateResult();
        }

        WorldGenerationResult CreateResult()
        {
            // Hands out the generator's own dictionary instances rather than copies.
            return new WorldGenerationResult
            {
                fields = fields,
                modifiers = modifiers,
                events = events,
                seals = seals
            };
        }

        /// <summary>
        /// Visits the cube from -size to size on each axis and keeps cells with x+y+z == 0, which
        /// forms a hexagon of radius size. For size 2, that gives 19 cells (3·2·3+1).
        /// </summary>
        void GenerateClearMap()
        {
            for (int x = -mapSize.x; x <= mapSize.x; x++)
            for (int y = -mapSize.y; y <= mapSize.y; y++)
            for (int z = -mapSize.z; z <= mapSize.z; z++)
                if (x + y + z == 0)
                    CreateDefaultField(new Vector3Int(x, y, z));
        }

        /// <summary>
        /// Rules are applied in list order. A later rule whose noise passes its threshold
        /// overwrites the biome an earlier rule set.
        /// </summary>
        void GenerateBiomes()
        {
            foreach (BiomeGenerationRule rule in model.biomesRules)
            foreach (Vector3Int pos in fields.Keys)
                GenerateBiomeFor(pos, rule);
        }

        void GenerateBiomeFor(Vector3Int cubicPos, BiomeGenerationRule rule)
        {
            // Cells nearer the capital than the rule's minimum are left untouched. A minimum of 0
            // lets the rule reach the capital itself, since its distance is 0.
            if (cubicPos.CubicDistanceTo(CapitalPos) < rule.minDistanceFromCapital) return;
            Vector2Int axialPos = cubicPos.CubicToAxial();
            if (Perlin.GetPerlin(
                    axialPos.x,
                    axialPos.y,
                    GetOffsetFor(rule),
                    rule.horizontalDistribution,
                    rule.verticalDistribution)
                > rule.generationTreshold) fields[cubicPos].biome = rule.biome.Name;
        }

        /// <summary>
        /// Two rules with the same biome name share one offset and therefore sample the same noise
        /// pattern.
        /// </summary>
        Vector2 GetOffsetFor(BiomeGenerationRule rule)
        {
            if (!offsets.ContainsKey(rule.biome.Name))
                offsets.Add(rule.biome.Name, Perlin.GenerateOffsets());
            return offsets[rule.biome.Name];
        }

        void GenerateCapital()
        {
            WorldFieldState capital = new()
            {
                field = CapitalPos,
                hasStaticName = true,
                name = Texts.UI.Capital,
                biome = Config.capitalBiome.Name,
            };
            fields.Add(CapitalPos, capital);
        }

        void CreateDefaultField(Vector3Int cubicPos)
        {
            if (fields.ContainsKey(cubicPos)) return;
            WorldFieldState field = new()
            {
                field = cubicPos,
                biome = model.defaultBiome.Name,
            };
            fields.Add(cubicPos, field);
        }

        void GenerateSeals()
        {
            if (IsIronman)
                new IronmanSealsGenerator(seals).GenerateSeals();
            else
                new WorldSealsGenerator(fields, seals, model, rng).GenerateSeals();
        }

        /// <summary>
        /// Each seal cell and its on-map neighbours take the sealed biome, overriding noise biomes.
        /// The fields indexer requires every seal position to lie on the map.
        /// </summary>
        void GenerateSealsBiomes()
        {
            foreach (Vector3Int pos in seals.Keys)
                SetSealedBiomeFor(fields[pos]);
        }

        void SetSealedBiomeFor(WorldFieldState field)
        {
            field.biome = Config.sealedBiome.Name;
            foreach (Vector3Int nearPos in Constants.CubicDirections)
            {
                if (fields.TryGetValue(field.field + nearPos, out WorldFieldState neighbourField))
                    neighbourField.biome = Config.sealedBiome.Name;
            }
        }

        /// <summary>
        /// The distance window is the union over all modifier settings: the smallest minimum and
        /// the largest maximum. The shuffled list is never pruned; a used cell fails HasAnyObject
        /// on later passes. The list is reshuffled after each placement so the next pick is random
        /// again. If no cell qualifies, the loop stops early and fewer modifiers than rolled are
        /// placed.
        /// </summary>
        void GenerateModifiers()
        {
            List<WorldFieldState> freeFields = fields.Values.ToList().Shuffle(rng);
            int amount = model.modifiersAmount.Random(rng);
            int minDistance = Settings.modifiers.MinBy(m => m.GetMinDistance()).GetMinDistance();
            int maxDistance = Settings.modifiers.MaxBy(m => m.GetMaxDistance()).GetMaxDistance();
            for (int i = 0; i < amount; i++)
            {
                WorldFieldState field = GetFieldForObject(freeFields, minDistance, maxDistance);
                if (field == null)
                {
                    Log.Error($"Can't find more than {i + 1} fields for modifiers!");
                    return;
                }

                SetModifier(field);
                freeFields.Shuffle(rng);
            }
        }

        /// <summary>
        /// Works the same way as GenerateModifiers, but uses the world-event settings and fills the
        /// events dictionary.
        /// </summary>
        void GenerateWorldEvents()
        {
            List<WorldFieldState> freeFields = fields.Values.ToList().Shuffle(rng);
            int amount = model.eventsAmount.Random(rng);
            int minDistance = Settings.worldEvents.MinBy(m => m.GetMinDistance()).GetMinDistance();
            int maxDistance = Settings.worldEvents.MaxBy(m => m.GetMaxDistance()).GetMaxDistance();
            for (int i = 0; i < amount; i++)
            {
                WorldFieldState field = GetFieldForObject(freeFields, minDistance, maxDistance);
                if (field == null)
                {
                    Log.Error($"Can't find more than {i + 1} fields for world events!");
                    return;
                }

                SetWorldEvent(field);
                freeFields.Shuffle(rng);
            }
        }

        /// <summary>
        /// Returns the first qualifying cell in the list's current random order, or null if none
        /// qualifies.
        /// </summary>
        WorldFieldState GetFieldForObject(List<WorldFieldState> randomFields, int minDistance, int maxDistance)
        {
            foreach (WorldFieldState field in randomFields)
            {
                if (!CanHaveObject(field, minDistance, maxDistance)) continue;
                return field;
            }

            return null;
        }

        /// <summary>
        /// Both distance bounds are inclusive. The biome's canHaveModifier flag gates world events
        /// too. Because neighbours are checked, no two objects, seals included, end up adjacent.
        /// </summary>
        bool CanHaveObject(WorldFieldState field, int minDistanceFromCapital, int maxDistanceFromCapital)
        {
            return !HasAnyObject(field.field)
                && !AdjacentFieldsHasAnyObject(field.field)
                && !IsCapital(field.field)
                && field.field.CubicDistanceTo(Vector3Int.zero) >= minDistanceFromCapital
                && field.field.CubicDistanceTo(Vector3Int.zero) <= maxDistanceFromCapital
                && Settings.GetBiome(field.biome).canHaveModifier
                && IsFarmEnoughFromSeals(field);
        }

        bool HasAnyObject(Vector3Int field)
        {
            return modifiers.ContainsKey(field) || seals.ContainsKey(field) || events.ContainsKey(field);
        }

        bool AdjacentFieldsHasAnyObject(Vector3Int field)
        {
            // Neighbour positions that fall off the map are skipped before the object lookup.
            foreach (Vector3Int nearPos in Constants.CubicDirections)
                if (fields.ContainsKey(field + nearPos) && HasAnyObject(field + nearPos))
                    return true;

            return false;
        }

        bool IsFarmEnoughFromSeals(WorldFieldState field)
        {
            // Requires a distance strictly greater than 2. A cell two steps from a seal is
            // rejected, while one three steps away passes.
            return seals.Keys.All(f => f.CubicDistanceTo(field.field) > 2);
        }

        void SetModifier(WorldFieldState field)
        {
            modifiers.Add(field.field, CreateModifierState(field));
        }

        WorldModifierState CreateModifierState(WorldFieldState field)
        {
            return new WorldModifierState
            {
                field = field.field,
            };
        }

        void SetWorldEvent(WorldFieldState field)
        {
            events.Add(field.field, CreateWorldEventState(field));
        }

        WorldEventState CreateWorldEventState(WorldFieldState field)
        {
            return new WorldEventState
            {
                field = field.field,
            };
        }

        /// <summary>
        /// The check is inclusive: with capitalRange 1, the origin and its six neighbours all count
        /// as capital.
        /// </summary>
        public bool IsCapital(Vector3Int cubicPos)
        {
            return cubicPos.CubicDistanceTo(Vector3Int.zero) <= Config.capitalRange;
        }

        /// <summary>
        /// Reseeds Unity's global Random so any code that draws from it during generation repeats
        /// for the same seed.
        /// </summary>
        void InjectSeed()
        {
            Random.InitState(seed);
        }

        void RestoreSeed()
        {
            // Puts Unity's global Random back on a time-based seed so later gameplay isn't tied to
            // the map seed.
            Random.InitState(Environment.TickCount);
        }
    }

    /// <summary>
    /// Result container whose dictionaries are the generator's own instances.
    /// </summary>
    public class WorldGenerationResult
    {
        public Dictionary<Vector3Int, WorldFieldState> fields;
        public Dictionary<Vector3Int, WorldModifierState> modifiers;
        public Dictionary<Vector3Int, WorldEventState> events;
        public Dictionary<Vector3Int, WorldSealState> seals;
    }

    /// <summary>
    /// Places two seals for every contracted seal: one on the ring at that seal's range, and a
    /// partner on the same ring, preferably directly across. It writes into the seal dictionary
    /// owned by WorldGenerator.
    /// </summary>
    public class WorldSealsGenerator : Serviceable
    {
        readonly Dictionary<Vector3Int, WorldSealState> seals;
        readonly Dictionary<Vector3Int, WorldFieldState> fields;
        readonly WorldGenerationModel model;
        readonly System.Random rng;

        public WorldSealsGenerator(
            Dictionary<Vector3Int, WorldFieldState> fields,
            Dictionary<Vector3Int, WorldSealState> seals,
            WorldGenerationModel model,
            System.Random rng)
        {
            this.fields = fields;
            this.seals = seals;
            this.model = model;
            this.rng = rng;
        }

        public void GenerateSeals()
        {
            foreach (string seal in MetaStateService.Gameplay.contractedSeals)
                GenerateSealsFor(Settings.GetWorldSeal(seal));
        }

        void GenerateSealsFor(WorldSealModel seal)
        {
            // Both positions are chosen before either is added. That is why GetFieldOppositeTo
            // checks its distance to the first position explicitly: IsFarEnoughFromSeals cannot
            // yet see it.
            Vector3Int sealPosition = GetFieldFor(seal).field;
            Vector3Int oppositePosition = GetFieldOppositeTo(sealPosition).field;
            seals.Add(sealPosition, CreateSealState(seal, sealPosition));
            seals.Add(oppositePosition, CreateSealState(seal, oppositePosition));
        }

        WorldSealState CreateSealState(WorldSealModel model, Vector3Int field)
        {
            return new WorldSealState
            {
                field = field,
                model = model.Name,
            };
        }

        WorldFieldState GetFieldFor(WorldSealModel seal)
        {
            return fields.Values
                .Where(f => f.field.CubicDistanceToCenter() == seal.range && IsFarEnoughFromSeals(f))
                .RandomElement(rng);
        }

        bool IsFarEnoughFromSeals(WorldFieldState f)
        {
            // Strictly greater than minDistanceBetweenSeals, measured against every seal already
            // placed, from this or earlier contracted seals.
            return seals.Values.All(s => s.field.CubicDistanceTo(f.field) > model.minDistanceBetweenSeals);
        }

        WorldFieldState GetFieldOppositeTo(Vector3Int field)
        {
            int range = field.CubicDistanceToCenter();
            IEnumerable<WorldFieldState> ringFields = fields.Values
                .Where(f => f.field.CubicDistanceToCenter() == range)
                .Where(f => IsFarEnoughFromSeals(f) && field.CubicDistanceTo(f.field) > model.minDistanceBetweenSeals);
            // On a ring of radius r the largest possible distance between two cells is 2r. For
            // example, p and -p are exactly 2r apart, so these are the cells across the map. With
            // r = 3, they sit at distance 6.
            IEnumerable<WorldFieldState> oppositeFields = ringFields
                .Where(f => f.field.CubicDistanceTo(field) == range * 2);

            if (oppositeFields.Count() > 0)
                return oppositeFields.RandomElement(rng);

            // If no cell directly across passes the spacing checks, any valid cell on the same
            // ring is used.
            return ringFields.RandomElement(rng);
        }
    }

    /// <summary>
    /// Places a fixed Ironman layout: four copies of the last configured seal at set positions,
    /// with no randomness.
    /// </summary>
    public class IronmanSealsGenerator : Serviceable
    {
        readonly Dictionary<Vector3Int, WorldSealState> seals;

        public IronmanSealsGenerator(Dictionary<Vector3Int, WorldSealState> seals)
        {
            this.seals = seals;
        }

        public void GenerateSeals()
        {
            // Two mirrored pairs on the ring at rangeIronman. With rangeIronman 4 the seals sit at
            // (4,0,-4), (-4,0,4), (4,-4,0) and (-4,4,0).
            WorldSealModel seal = Settings.worldSeals.Last();
            AddSeal(new Vector3Int(seal.rangeIronman, 0, -seal.rangeIronman), seal);
            AddSeal(new Vector3Int(-seal.rangeIronman, 0, seal.rangeIronman), seal);
            AddSeal(new Vector3Int(seal.rangeIronman, -seal.rangeIronman, 0), seal);
            AddSeal(new Vector3Int(-seal.rangeIronman, seal.rangeIronman, 0), seal);
        }

        void AddSeal(Vector3Int field, WorldSealModel seal)
        {
            seals.Add(field, CreateSealState(seal, field));
        }

        WorldSealState CreateSealState(WorldSealModel model, Vector3Int field)
        {
            return new WorldSealState
            {
                field = field,
                model = model.Name,
            };
        }
    }
}
