/*
 * Picks the world event for a given map field. GetNextEvent stores the field, reseeds the random
 * generator from the world seed and fills the neighbour caches. It then draws a weighted random
 * event among those allowed and records its name in the cycle's seen list, so that event is
 * skipped until the list is reset. When every event has been seen, the list is cleared and the
 * draw is retried; if still none qualify, any configured event is taken. Per-call state lives in
 * fields, so each call overwrites the previous one's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services.World.DynamicGeneration
{
    public class WorldEventsGenerator : Serviceable
    {
        private Vector3Int field;
        /// <summary>
        /// Recreated from the world seed on each GetNextEvent call, so the same seed, candidate
        /// list and weights always give the same event.
        /// </summary>
        private System.Random rng;

        private readonly List<WorldFieldState> adjacentFieldsCache = new(6);
        private readonly List<BiomeModel> adjacentBiomesCache = new(6);

        private readonly List<WorldEventModel> overlappingEventsCache = new(12);

        private readonly List<WorldEventModel> candidatesCache = new();

        private Dictionary<Vector3Int, WorldFieldState> Fields => WorldStateService.Fields;
        private Dictionary<Vector3Int, WorldEventState> Events => WorldStateService.WorldEvents;
        private List<string> SeenEvents => WorldStateService.Cycle.seenEvents;


        public WorldEventModel GetNextEvent(Vector3Int field)
        {
            this.field = field;

            CreateRNG();
            CacheAdjacentFields();
            CacheAdjacentBiomes();
            CacheOverlappingEvents();

            var result = GetMatchingEvent();
            // Even a fallback pick is marked as seen.
            SetAsSeen(result);
            return result;
        }


        private void SetAsSeen(WorldEventModel worldEvent)
        {
            SeenEvents.Add(worldEvent.Name);
        }


        #region helpers

        private void CreateRNG()
        {
            rng = new System.Random(WorldStateService.WorldState.seed);
        }


        private WorldEventModel GetMatchingEvent()
        {
            List<WorldEventModel> possible = GetCandidates();
            if (possible.Count == 0)
            {
                // Clearing the seen list makes every previously drawn event eligible again once
                // the pool is exhausted.
                SeenEvents.Clear();
                possible = GetCandidates();
            }

            if (possible.Count == 0)
            {
                Log.Error($"Can't find any worldEvent for {field}!");
                // This last resort ignores every filter and weight and picks uniformly from all
                // configured events.
                return Settings.worldEvents.RandomElement(rng);
            }

            return GetWeightedRandom(possible);
        }


        private void CacheAdjacentFields()
        {
            adjacentFieldsCache.Clear();
            // Collects the up to six neighbours of the field that exist in the world state.
            foreach (Vector3Int cubic in Constants.CubicDirections)
            {
                if (Fields.ContainsKey(field + cubic))
                    adjacentFieldsCache.Add(Fields[field + cubic]);
            }
        }


        private void CacheAdjacentBiomes()
        {
            adjacentBiomesCache.Clear();
            foreach (WorldFieldState state in adjacentFieldsCache)
            {
                // Keeps each biome once, even when several neighbours share it.
                if (!adjacentBiomesCache.Contains(Settings.GetBiome(state.biome)))
                    adjacentBiomesCache.Add(Settings.GetBiome(state.biome));
            }
        }


        /// <summary>
        /// Looks at every neighbour and each of its neighbours, so events up to two steps away are
        /// gathered; the target field itself is also reached through its neighbours.
        /// </summary>
        private void CacheOverlappingEvents()
        {
            overlappingEventsCache.Clear();
            foreach (WorldFieldState state in adjacentFieldsCache)
            {
                CheckForOverlappingEvent(state.field);
                foreach (Vector3Int cubic in Constants.CubicDirections)
                {
                    if (Fields.ContainsKey(state.field + cubic))
                        CheckForOverlappingEvent(state.field + cubic);
                }
            }
        }


        private void CheckForOverlappingEvent(Vector3Int field)
        {
            if (!Events.ContainsKey(field)) return;

            WorldEventState worldEventState = Events[field];
            // Fields whose event model is empty are skipped.
            if (worldEventState.model.IsNone()) return;

            WorldEventModel model = Settings.GetWorldEvent(worldEventState.model);
            if (overlappingEventsCache.Contains(model)) return;

            overlappingEventsCache.Add(model);
        }


        private List<WorldEventModel> GetCandidates()
        {
            candidatesCache.Clear();
            foreach (WorldEventModel state in Settings.worldEvents)
            {
                if (CanBeDrawn(state))
                    candidatesCache.Add(state);
            }

            return candidatesCache;
        }


        private bool CanBeDrawn(WorldEventModel worldEvent)
        {
            // An event is eligible only if it is unlocked, allowed in demo builds, allowed at this
            // distance from the center and not yet seen this cycle.
            return AreElementsUnlocked(worldEvent)
                && !IsLockedByDemo(worldEvent)
                && !ExcludedByDistance(worldEvent)
                && !WasSeen(worldEvent);
        }


        private bool WasSeen(WorldEventModel worldEvent)
        {
            return SeenEvents.Contains(worldEvent.Name);
        }


        private bool ExcludedByDistance(WorldEventModel worldEvent)
        {
            return !worldEvent.CanSpawnInDistance(field.CubicDistanceToCenter());
        }


        private bool AreElementsUnlocked(WorldEventModel worldEvent)
        {
            return worldEvent.CanBeDrawn();
        }


        private bool IsLockedByDemo(WorldEventModel worldEvent)
        {
            return Build.isDemo && !worldEvent.isInDemo;
        }


        private WorldEventModel GetWeightedRandom(List<WorldEventModel> possible)
        {
            // Weights depend on the target field's distance. E.g. weights 3, 1, 2 sum to 6. A roll
            // of 4 passes the first (4 ≥ 3, leaving 1), passes the second (1 ≥ 1, leaving 0) and
            // returns the third. If every weight is 0, nothing matches and the exception is
            // thrown.
            int sum = possible.Sum(GetWieght);
            int random = rng.Next(0, sum);
            for (int i = 0; i < possible.Count; i++)
            {
                if (random < GetWieght(possible[i])) return possible[i];

                random -= GetWieght(possible[i]);
            }

            throw new Exception("Can't find any object with those weights!");
        }


        private int GetWieght(WorldEventModel worldEvent)
        {
            return worldEvent.GetWeightForDistance(field.CubicDistanceToCenter());
        }

        #endregion
    }
}
