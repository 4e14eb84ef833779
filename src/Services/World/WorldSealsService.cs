/*
 * Handles seal-related cycle accounting: it pays seal and fragment rewards when map generation
 * starts, and it clears the cycle's seal progress when the next map is requested. Reward amounts
 * are derived from this cycle's earned meta currencies and collected fragments. The payout must
 * happen before the reset, because the reset zeroes the fragment count the payout reads.
 */
using System.Linq;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;
using Rendania.Model;
using Rendania.WorldMap;
using System.Collections.Generic;

namespace Rendania.Services.World
{
    public class WorldSealsService : Service, IWorldSealsService
    {
        CycleState Cycle => Serviceable.WorldStateService.Cycle;

        protected override UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        void PrepareForEvents()
        {
            Serviceable.WorldBlackboardService.OnCycleEndPhase
                        .Where(phase => phase == CycleEndPhase.MapGenerationStarted)
                        .Subscribe(_ => OnCycleEndingStarted())
                        .AddTo(destroyDisposables);
            Serviceable.WorldBlackboardService.OnCycleEndPhase
                        .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                        .Subscribe(_ => OnCycleEnded())
                        .AddTo(destroyDisposables);
        }

        void OnCycleEndingStarted()
        {
            // Seal rewards are added first, then the fragment rewards, each currency as a separate
            // Add.
            foreach (var reward in GetCycleRewardsForSeal())
                Serviceable.MetaEconomyService.Add(reward);
            foreach (var reward in GetCycleRewardsForFragments())
                Serviceable.MetaEconomyService.Add(reward);
        }

        void OnCycleEnded()
        {
            Cycle.sealFragments = 0;
            Cycle.totalSealFragments = 0;
            Cycle.sealTried = null;
            Cycle.sealWon = false;
            Cycle.highestDifficultyWonInCycle = -100;
            Cycle.lowestDifficultyWonInCycle = 100;
            Cycle.finishedModifiers.Clear();
            Cycle.finishedEvents.Clear();
            Cycle.activeCycleGoals.Clear();
        }

        public WorldSealModel GetSealFinishedThisCycle()
        {
            // A seal counts only when it was both attempted and won this cycle.
            if (!Cycle.sealWon || !Cycle.sealTried.IsNotNone())
                return null;

            return Serviceable.Settings.GetWorldSeal(Cycle.sealTried);
        }

        public WorldSealModel GetHighestWonSeal()
        {
            return Serviceable.Settings.GetWorldSeal(Serviceable.MetaStateService.Stats.highestWonSeal);
        }

        public bool WasAnySealEverCompleted()
            => Serviceable.MetaStateService.Stats.highestWonSeal.IsNotNone();

        public List<MetaCurrency> GetCycleRewardsForSeal()
        {
            WorldSealModel seal = GetSealFinishedThisCycle();
            if (seal != null)
                return GetRewardsFor(seal);
            return new List<MetaCurrency>();
        }

        /// <summary>
        /// Each currency earned this cycle is scaled by the seal multiplier and rounded up. For
        /// example, with multiplier 1.5, 10 becomes 15 and 7 becomes 11.
        /// </summary>
        List<MetaCurrency> GetRewardsFor(WorldSealModel seal)
            => Serviceable.MetaStateService.Economy.currentCycleMetaCurrencies
                .Select(pair => new MetaCurrency(pair.Key, Mathf.CeilToInt(pair.Value * seal.rewardsMultiplier)))
                .ToList();

        public List<MetaCurrency> GetCycleRewardsForFragments()
        {
            // Fragments are converted to a total meta value, split evenly across all currencies,
            // then converted to each currency's units by its rate. For example, 3 fragments × 20 =
            // 60, split over 3 currencies gives 20 each, and a rate of 4 yields 5.
            int meta = Serviceable.WorldStateService.Cycle.sealFragments
                       * Serviceable.Settings.worldConfig.metaValueForSeal;
            float valueAdd = (float)meta / Serviceable.Settings.metaCurrencies.Length;
            return Serviceable.Settings.metaCurrencies
                .Select(mc => new MetaCurrency(
                        mc.Name,
                        Mathf.Max(0, Mathf.RoundToInt(valueAdd / mc.metaValueRate))
                    )
                )
                .ToList();
        }

        public bool CanAffordSeal(WorldSealModel seal) => Cycle.sealFragments >= seal.minFragmentsToStart;
    }
}
