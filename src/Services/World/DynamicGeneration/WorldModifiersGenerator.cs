/*
 * Picks the world map modifier for a given field, using the same draw as the event generator but
 * with more filters. GetNextModifier stores the generation model and field, reseeds the random
 * generator from the world seed and gathers the modifiers flagged for the world map. It caches
 * neighbours, their biomes and any modifiers within two steps, then draws a weighted random
 * candidate and records it as seen for the cycle. The generation model's offsets shift the weights
 * for positive or negative effects. An exhausted pool clears the seen list and retries; failing
 * that, any world map modifier is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using UnityEngine;

namespace Rendania.Services.World.DynamicGeneration
{
    public partial class WorldModifiersGenerator : Serviceable
    {
        /// <summary>
        /// Set on each call; it supplies the weight offsets used by GetWeightOffset.
        /// </summary>
        private WorldGenerationModel generationModel;
        private Vector3Int field;
        /// <summary>
        /// Reseeded from the world seed on each call, so identical state gives an identical pick.
        /// </summary>
        private System.Random rng;
        private readonly List<WorldFieldState> adjacentFieldsCache = new(6);
        private readonly List<BiomeModel> adjacentBiomesCache = new(6);

        private readonly List<ModifierModel> overlappingModifiersCache = new(12);

        private readonly List<ModifierModel> candidatesCache = new();

        private readonly List<ModifierModel> allModifiers = new();

        private Dictionary<Vector3Int, WorldFieldState> Fields => WorldStateService.Fields;
        private Dictionary<Vector3Int, WorldModifierState> Modifiers => WorldStateService.Modifiers;
        private List<string> SeenModifiers => WorldStateService.Cycle.seenModifiers;


        public ModifierModel GetNextModifier(WorldGenerationModel generationModel, Vector3Int field)
        {
            this.generationModel = generationModel;
            this.field = field;

            CreateRNG();
            CacheModifiers();
            CacheAdjacentFields();
            CacheAdjacentBiomes();
            CacheOverlappingModifiers();

            var result = GetMatchingModifier();
            SetAsSeen(result);
            return result;
        }


        private void CacheModifiers()
        {
            allModifiers.Clear();
            // Only modifiers marked for the world map enter the pool, and this also limits the
            // fallback pick.
            foreach (ModifierModel model in Settings.modifiers)
            {
                if (model.isOnWorldMap)
                    allModifiers.Add(model);
            }
        }


        private void SetAsSeen(ModifierModel modifier)
        {
            SeenModifiers.Add(modifier.Name);
        }


        #region helpers

        private void CreateRNG()
        {
            rng = new System.Random(WorldStateService.WorldState.seed);
        }


        private ModifierModel GetMatchingModifier()
        {
            List<ModifierModel> possible = GetCandidates();
            if (possible.Count == 0)
            {
                // Once every world map modifier has been seen, clearing the list lets them all be
                // drawn again.
                SeenModifiers.Clear();
                possible = GetCandidates();
            }

            if (possible.Count == 0)
            {
                Log.Error($"Can't find any modifier for {field} in range {field.CubicDistanceToCenter()}!");
                // The fallback ignores all filters and weights and chooses uniformly among world
                // map modifiers.
                return allModifiers.RandomElement(rng);
            }

            return GetWeightedRandom(possible);
        }


        private void CacheAdjacentFields()
        {
            adjacentFieldsCache.Clear();
            foreach (Vector3Int cubic in Constants.CubicDirections)
            {
                if (Fields.ContainsKey(field + cubic))
                    adjacentFieldsCache.Add(Fields[field + cubic]);
            }
        }


        private void CacheAdjacentBiomes()
        {
            adjacentBiomesCache.Clear();
            // The biome set built here is what ExcludedByBiome checks against.
            foreach (WorldFieldState state in adjacentFieldsCache)
            {
                if (!adjacentBiomesCache.Contains(Settings.GetBiome(state.biome)))
                    adjacentBiomesCache.Add(Settings.GetBiome(state.biome));
            }
        }


        private void CacheOverlappingModifiers()
        {
            // Gathers the modifiers on each neighbour and on each neighbour's neighbours, within
            // two steps of the field, keeping each model once; ExcludedByOverlappingModifiers
            // reads this list.
            overlappingModifiersCache.Clear();
            foreach (WorldFieldState state in adjacentFieldsCache)
            {
                CheckForOverlappingModifier(state.field);
                foreach (Vector3Int cubic in Constants.CubicDirections)
                {
                    if (Fields.ContainsKey(state.field + cubic))
                        CheckForOverlappingModifier(state.field + cubic);
                }
            }
        }


        private void CheckForOverlappingModifier(Vector3Int field)
        {
            if (!Modifiers.ContainsKey(field)) return;

            WorldModifierState modifierState = Modifiers[field];
            // A field whose modifier model is empty adds nothing.
            if (modifierState.model.IsNone()) return;

            ModifierModel model = Settings.GetModifier(modifierState.model);
            if (overlappingModifiersCache.Contains(model)) return;

            overlappingModifiersCache.Add(model);
        }


        private List<ModifierModel> GetCandidates()
        {
            candidatesCache.Clear();
            foreach (ModifierModel state in allModifiers)
            {
                if (CanBeDrawn(state))
                    candidatesCache.Add(state);
            }

            return candidatesCache;
        }


        private bool CanBeDrawn(ModifierModel modifier)
        {
            // A modifier qualifies only if its effect is unlocked, it is allowed in ironman and
            // demo when those apply, and it fits the distance. It must also be unseen this cycle,
            // not barred by a neighbouring biome, and not clash with a nearby modifier.
            return IsEffectUnlocked(modifier)
                && !IsBlockedByIronman(modifier)
                && !IsLockedByDemo(modifier)
                && !ExcludedByDistance(modifier)
                && !WasSeen(modifier)
                && !ExcludedByBiome(modifier)
                && !ExcludedByOverlappingModifiers(modifier);
        }


        private bool IsBlockedByIronman(ModifierModel modifier)
        {
            return IsIronman && !modifier.isInIronman;
        }


        private bool WasSeen(ModifierModel modifier)
        {
            return SeenModifiers.Contains(modifier.Name);
        }


        private bool ExcludedByDistance(ModifierModel modifier)
        {
            return !modifier.CanSpawnInDistance(field.CubicDistanceToCenter());
        }


        private bool ExcludedByBiome(ModifierModel modifier)
        {
            // The modifier is excluded when any neighbouring biome appears in its
            // excludeNearBiomes list.
            return adjacentBiomesCache.Any(b => modifier.excludeNearBiomes.Contains(b));
        }


        /// <summary>
        /// As on the pick slots: the same modifier nearby blocks itself, and so does one in its
        /// toExclude list.
        /// </summary>
        private bool ExcludedByOverlappingModifiers(ModifierModel modifier)
        {
            // Only the candidate's own toExclude list is checked, not the lists of the nearby
            // modifiers.
            return overlappingModifiersCache.Any(m => m == modifier || modifier.toExclude.Contains(m));
        }


        private bool IsEffectUnlocked(ModifierModel modifier)
        {
            return modifier.effect.IsUnlocked();
        }


        private bool IsLockedByDemo(ModifierModel modifier)
        {
            return Build.isDemo && !modifier.isInDemo;
        }


        private ModifierModel GetWeightedRandom(List<ModifierModel> possible)
        {
            int sum = possible.Sum(GetWieght);
            // Uses the same cumulative draw as for events. E.g. weights 5, 0, 2 sum to 7. A roll
            // of 5 skips the first (leaving 0), skips the zero-weight one (0 < 0 fails) and
            // returns the third. All-zero weights reach the exception.
            int random = rng.Next(0, sum);
            for (int i = 0; i < possible.Count; i++)
            {
                if (random < GetWieght(possible[i])) return possible[i];

                random -= GetWieght(possible[i]);
            }

            throw new Exception("Can't find any object with those weights!");
        }


        private int GetWieght(ModifierModel modifier)
        {
            // The field's distance and the effect-based offset are both handed to the model, which
            // turns them into the draw weight.
            return modifier.GetWeightForDistance(field.CubicDistanceToCenter(), GetWeightOffset(modifier));
        }


        private int GetWeightOffset(ModifierModel modifier)
        {
            // Negative effects take the negative offset; every other effect takes the positive
            // one.
            return !modifier.effect.IsPositive
                ? generationModel.negativeModifiersWeightOffset
                : generationModel.positiveModifiersWeightOffset;
        }

        #endregion
    }
}
