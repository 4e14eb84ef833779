/*
 * Tracks whether blight cysts are active and turns the count of active cysts across all blight
 * buildings into corruption rates and hearth corruption predictions. Activation is counted through
 * a list of owner names in saved state: Storm season adds an owner, Drizzle removes it, and
 * burning the last active cyst removes it as well. New cysts go to the source building first, then
 * to other buildings with inactive slots, searched in widening distance bands.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class BlightService : GameService, IBlightService
    {
        /// <summary>
        /// Radii are tried in order, so a building counts only if none fits a smaller band. E.g.
        /// one 15 units away is found on the second pass. Within a band the first building in
        /// collection order wins, not the nearest.
        /// </summary>
        private static readonly float[] BlightRanges = {10, 20, 100};

        public BlightActivationState State => Serviceable.StateService.BlightActivation;
        public List<string> ActivationOwners => State.activationOwners;

        public Subject<Unit> OnCystsActivation { get; } = new Subject<Unit>();
        public Subject<Unit> OnCystsDeactivation { get; } = new Subject<Unit>();

        protected override UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            Serviceable.CalendarService.OnSeasonChanged
                .Subscribe(OnSeasonChanged)
                .AddTo(destroyDisposables);

            Serviceable.GameBlackboardService.OnBlightCystBurned
                .DelayFrame(1)
                .Subscribe(OnBlightCystBurned)
                .AddTo(destroyDisposables);
        }

        private void OnSeasonChanged(Season season)
        {
            // Entering Drizzle removes the storm owner with deactivate set, so cysts turn off even
            // if some are still active, unless another owner remains.
            if (season == Season.Drizzle) RemoveCystsActivator(nameof(Season.Storm), true);
            if (season == Season.Storm) AddCystsActivator(nameof(Season.Storm));
        }

        public void SetBlightPostLimit(int amount)
        {
            Serviceable.StateService.Buildings.blightPostsLimit = amount;
        }

        public int GetBlightPostLimit()
        {
            return Serviceable.StateService.Buildings.blightPostsLimit;
        }

        public int GetGlobalActiveCysts()
        {
            return Serviceable.BuildingsService.BuildingsBlights.Sum(GetActiveCysts);
        }

        public int CountGlobalFreeCysts()
        {
            return Serviceable.BuildingsService.BuildingsBlights.Sum(GetFreeCyst);
        }

        private int GetFreeCyst(BuildingBlight building)
        {
            return building.GetFreeToBurnCysts();
        }

        private int GetActiveCysts(BuildingBlight pb)
        {
            return pb.GetActiveCysts();
        }

        public float GetGlobalCorruptionPerSec()
        {
            return GetCorruptionPerSec(GetGlobalActiveCysts());
        }

        public float GetGlobalCorruptionPerMin()
        {
            return GetGlobalCorruptionPerSec() * 60;
        }

        public float GetCorruptionPerSec(BuildingBlight blight)
        {
            return GetCorruptionPerSec(blight.GetActiveCysts());
        }

        public float GetCorruptionPerSec(int cysts)
        {
            // The rate is linear in cysts; e.g. 4 cysts at 0.5 per cyst give 2 per second, or 120
            // per minute through the PerMin overloads.
            return cysts * Serviceable.EffectsService.GetCorruptionPerCyst();
        }

        public float GetCorruptionPerMin(BuildingBlight blight)
        {
            return GetCorruptionPerSec(blight) * 60;
        }

        public float GetCorruptionPerMin(int cysts)
        {
            return GetCorruptionPerSec(cysts) * 60;
        }

        /// <summary>
        /// When active, current corruption plus what the rest of this storm adds is compared with
        /// max HP. Otherwise the check asks whether a whole storm at the current rate reaches max
        /// HP.
        /// </summary>
        public bool IsCorruptionPredicted()
        {
            if (AreCystsActive()) return IsCorruptionPredictedThisSeasson();
            return IsCorruptionPredictedNextStorm();
        }


        private bool IsCorruptionPredictedThisSeasson()
        {
            return GetPredictedPercentageCorruption() >= 0.999f;
        }

        private bool IsCorruptionPredictedNextStorm()
        {
            return GetPredictedCorruptionNextStorm() >= Serviceable.EffectsService.GetHearthMaxHP();
        }

        public float GetPredictedPercentageCorruption()
        {
            // Example: max HP 100, corruption 40, 30 seconds left at 1 per second gives (30 + 40)
            // / 100 = 0.7. The inactive branch ignores current corruption.
            if (AreCystsActive())
                return (GetPredictedCorruptionThisSeasson() + GetMainHearth().state.corruption) / Serviceable.EffectsService.GetHearthMaxHP();

            return GetPredictedCorruptionNextStorm() / Serviceable.EffectsService.GetHearthMaxHP();
        }

        private float GetPredictedCorruptionNextStorm()
        {
            return GetStormDuration() * Serviceable.BlightService.GetGlobalCorruptionPerSec();
        }

        private static float GetStormDuration()
        {
            // E.g. a 120-second storm with a 10-second transition counts as 110 seconds of
            // corruption.
            return Serviceable.CalendarService.GetDuration(Season.Storm) - Serviceable.Settings.blightConfig.transitionDuration;
        }

        private float GetPredictedCorruptionThisSeasson()
        {
            return GetStormTimeLeft() * Serviceable.BlightService.GetGlobalCorruptionPerSec();
        }

        private float GetStormTimeLeft()
        {
            // E.g. 115 seconds until the season changes with an effective storm of 110 gives 110.
            return Mathf.Min(
                Serviceable.CalendarService.GetTimeTillNextSeasonChange(),
                GetStormDuration()
            );
        }

        private Hearth GetMainHearth()
        {
            // Uses the first hearth in the dictionary's enumeration, and First throws if there are
            // none.
            return Serviceable.BuildingsService.Hearths.Values.First();
        }

        public float CalculateFrameCorruption()
        {
            // Scaled deltaTime makes frame corruption follow game speed and be zero while paused.
            return Serviceable.BlightService.GetGlobalCorruptionPerSec() * Time.deltaTime;
        }

        public void AddCysts(Building source, int cysts)
        {
            // This overload does nothing while blight is inactive. TransferCysts calls the
            // three-argument overload directly and bypasses this check.
            if (!Serviceable.ConditionsService.IsBlightActive()) return;

            AddCysts(source, cysts, false);
        }

        public void AddCysts(Building source, int cysts, bool skipSource)
        {
            var left = cysts;

            // Each pass gives one destination at most its inactive-cyst count. E.g. 5 cysts and a
            // destination with 2 free slots adds 2 and searches again for 3. Cysts left when no
            // destination is found are dropped.
            while (left > 0)
            {
                var destination = FindBuildingToBlight(source, skipSource);
                if (destination == null) return;

                var amountToAdd = Mathf.Min(left, destination.GetInactiveCysts());
                destination.AddCysts(amountToAdd);
                left -= amountToAdd;
            }
        }

        private BuildingBlight FindBuildingToBlight(Building source, bool skipOwner)
        {
            // With skipOwner set, as in transfers, the source never takes cysts, and the nearby
            // search always excludes it.
            if (!skipOwner && source.HasBlight() && source.GetBuildingBlight().GetInactiveCysts() > 0)
                return source.GetBuildingBlight();

            return FindNearbyBuildingWithBlight(source);
        }

        private BuildingBlight FindNearbyBuildingWithBlight(Building source)
        {
            var pos = source.Center;

            foreach (var range in BlightRanges)
            foreach (var building in Serviceable.BuildingsService.BuildingsBlights)
            {
                if (building.Owner != source && building.GetInactiveCysts() > 0 && Vector3.Distance(pos, building.Owner.Center) < range)
                    return building;
            }

            return null;
        }

        public void TransferCysts(Building source, int cysts)
        {
            AddCysts(source, cysts, true);
        }

        /// <summary>
        /// Owners may repeat, so an owner added twice needs two removals.
        /// </summary>
        public void AddCystsActivator(string owner)
        {
            ActivationOwners.Add(owner);

            if (ActivationOwners.Count > 0 && !AreCystsActive())
            {
                Activate();
            }
        }

        public void RemoveCystsActivator(string owner, bool deactivate)
        {
            ActivationOwners.Remove(owner);

            // Deactivation needs no owners left and cysts active, plus either a forced deactivate
            // or zero active cysts. A non-forced removal leaves active cysts on.
            if (ActivationOwners.Count > 0 || !AreCystsActive()) return;

            if (deactivate || GetGlobalActiveCysts() <= 0)
            {
                Deactivate();
            }
        }

        private void Activate()
        {
            State.active = true;
            State.lastActivationTime = Serviceable.GameTime;
            OnCystsActivation.OnNext();
        }

        private void Deactivate()
        {
            State.active = false;
            // Both activation and deactivation stamp this time, so either change starts the
            // transition window.
            State.lastActivationTime = Serviceable.GameTime;
            OnCystsDeactivation.OnNext();
        }

        public bool AreCystsActive() => State.active;

        public float GetLastActivationTime()
        {
            return State.lastActivationTime;
        }

        public bool IsActivationTransition()
        {
            return GetTransitionTimeLeft() > 0;
        }

        public float GetTransitionTimeLeft()
        {
            // E.g. transition 10, game time 105, last change at 100 gives max(0, 10 - 5) = 5. From
            // 110 on it stays 0.
            return Mathf.Max(0, Serviceable.Settings.blightConfig.transitionDuration - (Serviceable.GameTime - Serviceable.BlightService.GetLastActivationTime()));
        }

        private void OnBlightCystBurned()
        {
            if (!State.active || GetGlobalActiveCysts() != 0) return;

            RemoveCystsActivator(nameof(Season.Storm), true);
        }
    }
}
