/*
 * Answers map questions for the world screen: whether a field is revealed, playable, reachable
 * from the newest town and open to play right now, plus the difficulty of a field. It also creates
 * city records and resets the map when a cycle ends. On load it seeds the map RNG from the saved
 * world seed, subscribes to the cycle-end phase stream, then waits until FieldsMap is assigned.
 * Reachability goes through the pathfinding service, and most checks read the shared world state,
 * so results change as cities are added or the cycle resets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;
using Rendania.Model;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;

namespace Rendania.Services.World
{
    public class WorldMapService : Service, IWorldMapService
    {
        /// <summary>
        /// Lookup from cubic coordinates to field objects. GetField indexes it directly, so callers
        /// outside the map should check InBounds first.
        /// </summary>
        public Dictionary<Vector3Int, WorldField> FieldsMap { get; set; }
        /// <summary>
        /// Replaced with a freshly seeded generator whenever the cycle seed changes, so map
        /// randomness can be replayed from State.seed.
        /// </summary>
        public System.Random MapRNG { get; private set; }

        WorldConfig Config => Serviceable.Settings.worldConfig;
        WorldState State => Serviceable.WorldStateService.WorldState;
        CycleState Cycle => Serviceable.WorldStateService.Cycle;

        protected override async UniTask OnLoading()
        {
            SetUpRNG();
            PrepareForEvents();
            // Loading only completes once another part of the game has assigned FieldsMap, or when
            // the destroy token cancels the wait.
            await WaitForFields();
        }

        private void SetUpRNG()
        {
            MapRNG = new System.Random(State.seed);
        }

        void PrepareForEvents()
        {
            // Only the MapGenerationRequested phase triggers the cycle reset. The subscription is
            // disposed along with the service.
            Serviceable.WorldBlackboardService.OnCycleEndPhase
                       .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                       .Subscribe(_ => OnCycleEnded())
                       .AddTo(destroyDisposables);
        }

        async UniTask WaitForFields()
        {
            await Tasks.WaitUntil(() => FieldsMap != null, DestroyToken);
        }

        public bool CanBePicked(Vector3Int cubicPos)
        {
            if (!InBounds(cubicPos))
                return false;

            return CanBePicked(GetField(cubicPos));
        }

        public WorldField GetField(Vector3Int cubicPos) => FieldsMap[cubicPos];
        public bool InBounds(Vector3Int cubicPos) => Serviceable.WorldStateService.Fields.ContainsKey(cubicPos);
        /// <summary>
        /// Same checks as CanBePicked except timing, so a field can qualify as a city site while
        /// the calendar or seal rules forbid playing it now.
        /// </summary>
        public bool CanBecomeCity(WorldField field) => IsPlayable(field) && CanBiomeBePicked(field.Biome) && HasAnyPathTo(field);
        public bool CanBePicked(WorldField field) => IsPlayable(field) && CanBiomeBePicked(field.Biome) && IsRightTimeToPlay(field) && HasAnyPathTo(field);
        /// <summary>
        /// Reachability is measured from the most recently finished town, or from the capital when
        /// no other town exists.
        /// </summary>
        public bool HasAnyPathTo(WorldField field) => HasPathTo(FindLastTown().field, field);

        /// <summary>
        /// Cities inside the capital range are skipped. Among the rest, the one with the highest
        /// finishedYear wins, and on equal years the first one enumerated is kept because the
        /// comparison is strict. With no such city it falls back to the capital record, which can
        /// be null.
        /// </summary>
        public WorldCityState FindLastTown()
        {
            WorldCityState latestTown = null;
            foreach (WorldCityState city in State.cities.Values) {
                if (IsCapital(city.field))
                    continue;

                int latestTownYear = latestTown != null ? latestTown.finishedYear : -1;
                if (city.finishedYear > latestTownYear)
                    latestTown = city;
            }
            return latestTown ?? GetCapitalCityState();
        }

        bool HasPathTo(Vector3Int from, WorldField to)
        {
            // The field must lie within the embark distance in straight cubic distance, and a
            // walkable path must also exist whose step count is below that distance.
            return Serviceable.WorldPathfindingService.InRange(
                GetField(from),
                to,
                GetDistanceToStartTown(from)
            );
        }

        /// <summary>
        /// Base distance plus meta-perk and world-effect bonuses, with one extra when starting from
        /// the origin. For example, a base of 5, perk 1 and effect 0 gives 7 from the capital and 6
        /// from any other town.
        /// </summary>
        public int GetDistanceToStartTown(Vector3Int from)
            => Config.maxDistanceToStartTown + Serviceable.MetaStateService.Perks.bonusEmbarkRange + State.effects.bonusEmbarkRange + (from == Vector3Int.zero ? 1 : 0);

        bool CanBiomeBePicked(BiomeModel biome)
        {
            if (Serviceable.Build.isDemo)
                return biome.canBePickedInDemo;
            return biome.canBePicked;
        }

        public bool IsPlayable(Vector3Int cubicPos)
        {
            if (!InBounds(cubicPos))
                return false;

            return IsPlayable(GetField(cubicPos));
        }

        public bool IsPlayable(WorldField field)
        {
            // Capital fields, cities, fields holding a modifier or event, and unrevealed fields
            // are all excluded.
            return !field.IsCapitalField()
                   && !field.IsCity()
                   && !Serviceable.WorldStateService.HasModifier(field.CubicPos)
                   && !Serviceable.WorldStateService.HasEvent(field.CubicPos)
                   && IsRevealed(field.CubicPos);
        }

        public bool IsRightTimeToPlay(WorldField field)
        {
            // Once the final game has been played, no field can be played. Otherwise a
            // sealed-biome field needs enough seal fragments for its nearby seal, and any other
            // field is blocked while a storm is about to come.
            if (Serviceable.WorldCalendarService.HasPlayedFinalGame())
                return false;

            if (IsFinalBiome(field))
                return Serviceable.WorldSealsService.CanAffordSeal(Serviceable.WorldStateService.GetNearbySeal(field.CubicPos));

            return !Serviceable.WorldCalendarService.IsStormAboutToCome();
        }

        bool IsFinalBiome(WorldField field) => field.Biome == Config.sealedBiome;

        /// <summary>
        /// Membership is by ring distance from the origin, so every field within capitalRange
        /// counts as part of the capital, not only the centre.
        /// </summary>
        public bool IsCapital(Vector3Int cubicPos)
            => WorldMapUtils.CubicDistanceTo(cubicPos, Vector3Int.zero) <= Config.capitalRange;

        public bool IsCity(Vector3Int cubicPos)
            => State.cities.ContainsKey(cubicPos);

        /// <summary>
        /// A field is revealed if it lies within the enlarged capital radius or within any city's
        /// own reveal radius. extraOffset widens every radius by the same amount.
        /// </summary>
        public bool IsRevealed(Vector3Int cubicPos, int extraOffset = 0)
        {
            int capitalDistance = WorldMapUtils.CubicDistanceToCenter(cubicPos);
            if (capitalDistance <= GetCapitalRevealDistance(GetCapitalCityState(), extraOffset))
                return true;

            return State.cities.Values.Any(
                c => WorldMapUtils.CubicDistanceTo(cubicPos, c.field) <= GetRevealDistance(c, extraOffset)
            );
        }

        int GetRevealDistance(WorldCityState city, int extraOffset)
            => Config.revealDistance + extraOffset + Serviceable.MetaStateService.Perks.bonusTownsVision + GetCityBonusRevealDistance(city);

        /// <summary>
        /// Only the latest town gets the world-effect embark bonus added to its vision.
        /// FindLastTown is re-evaluated on each call, including once per city inside IsRevealed's
        /// Any.
        /// </summary>
        int GetCityBonusRevealDistance(WorldCityState city) => city == FindLastTown() ? State.effects.bonusEmbarkRange : 0;

        /// <summary>
        /// For example, revealDistance 3, no perks or offset and capitalRange 2 gives the capital a
        /// reveal radius of 5.
        /// </summary>
        int GetCapitalRevealDistance(WorldCityState city, int extraOffset)
            => GetRevealDistance(city, extraOffset) + Config.capitalRange + Serviceable.MetaStateService.Perks.bonusCapitalVision;

        WorldCityState GetCapitalCityState()
        {
            if (!State.cities.ContainsKey(Constants.Vector3IntZero))
                return null;

            return State.cities[Constants.Vector3IntZero];
        }

        void OnCycleEnded()
        {
            // Non-capital cities are torn down on their field objects first. State.cities is only
            // replaced after the loop, so the dictionary is not modified while it is enumerated.
            foreach (KeyValuePair<Vector3Int, WorldCityState> pair in State.cities) {
                if (!IsCapital(pair.Key))
                    FieldsMap[pair.Key].DestroyCity();
            }
            foreach (WorldFieldState fieldState in State.fields.Values) {
                if (!IsCapital(fieldState.field))
                    Serviceable.WorldStateService.ResetField(fieldState);
            }

            // Only cities inside the capital range survive into the next cycle.
            State.cities = State.cities
                                .Where(s => IsCapital(s.Key))
                                .ToDictionary(pair => pair.Key, pair => pair.Value);
            State.failedCities.Clear();
            State.worldEvents.Clear();

            // Cycle-scoped meta progress is cleared here, so seal rewards that read
            // currentCycleMetaCurrencies must be paid before this runs.
            Serviceable.MetaStateService.Economy.currentCycleExp = 0;
            Serviceable.MetaStateService.Economy.currentCycleMetaCurrencies.Clear();
            Serviceable.MetaStateService.Capital.currentCycleUnlockedUpgrades.Clear();
            State.townsNamesKeysLeft.Clear();
            // The new seed is stored in state and the RNG is rebuilt from it, so a reload
            // regenerates the same map.
            State.seed = GetCycleSeed();
            MapRNG = new System.Random(State.seed);
        }

        int GetCycleSeed()
        {
            // Priority order: a positive debug seed in debug mode, then a random seed outside the
            // tutorial, and otherwise the fixed post-tutorial seed.
            if (Serviceable.IsDebugMode && Serviceable.Build.debugWorldSeed > 0)
                return Serviceable.Build.debugWorldSeed;
            if (!Serviceable.TutorialService.IsActive())
                return RNG.Int();
            return Serviceable.Settings.tutorialsConfig.postTutorialWorldMapSeed;
        }

        public void SetAsCity(Vector3Int cubicPos, int population, int score)
        {
            WorldCityState cityState = CreateCityState(cubicPos, population, score);
            // Add throws if a city already exists at this position.
            Serviceable.WorldStateService.WorldState.cities.Add(cubicPos, cityState);
            // Listeners are notified only after the city is stored, so they see it in the state.
            Serviceable.WorldBlackboardService.OnNewCity.OnNext(cityState);
        }

        public WorldCityState CreateCityState(Vector3Int cubicPos, int population, int score)
        {
            return new WorldCityState() {
                field = cubicPos,
                finishedYear = Serviceable.WorldCalendarService.Year,
                population = population,
                score = score,
                name = Serviceable.WorldStateService.GetField(cubicPos).name,
                hasStaticName = Serviceable.WorldStateService.GetField(cubicPos).hasStaticName
            };
        }

        /// <summary>
        /// An event field is reachable when any neighbour of it is reachable from the latest town.
        /// </summary>
        public bool CanReachEvent(WorldField field) => field.AdjacentFields.Any(HasAnyPathTo);
        public bool CanReachEvent(Vector3Int field) => CanReachEvent(GetField(field));

        /// <summary>
        /// Sealed-biome fields take their nearby seal's difficulty. Other fields take the first
        /// seal in list order whose range plus the offset covers their ring distance, and the last
        /// seal otherwise. For example, distance 4 with ranges 3 and 6 and offset 1 picks the first
        /// seal, since 4 ≤ 4.
        /// </summary>
        public DifficultyModel GetMinDifficultyFor(WorldField field)
        {
            if (field.IsSealedBiome())
                return Serviceable.WorldStateService.GetNearbySeal(field.CubicPos).difficulty;

            int distance = WorldMapUtils.CubicDistanceToCenter(field.CubicPos);
            var seals = Serviceable.Settings.worldSeals;
            foreach (var seal in seals) {
                if (distance <= seal.range + Config.ringsOfDifficultySealsOffset)
                    return seal.difficulty;
            }

            return seals.Last().difficulty;
        }

        /// <summary>
        /// Generation memory is cleared before the phases are emitted, and the phases fire in
        /// sequence. MapGenerationRequested drives the resets in this service and in the seals
        /// service.
        /// </summary>
        public void DebugForceNewCycle()
        {
            ResetGenerationStates();
            Serviceable.WorldCalendarService.ForceCycleEnd(true);
            Serviceable.WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.AnimationsSequenceStartd);
            Serviceable.WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MainAnimationStarted);
            Serviceable.WorldBlackboardService.OnCycleEndPhase.OnNext(CycleEndPhase.MapGenerationRequested);
        }

        public void ResetGenerationStates()
        {
            Serviceable.WorldStateService.Cycle.seenEvents.Clear();
            Serviceable.WorldStateService.Cycle.seenModifiers.Clear();
        }
    }
}
