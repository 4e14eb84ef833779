/*
 * Rolls caravan offers for embarking from one seeded Random, so the same seed, settings, meta
 * state and cycle effects give the same caravans. Generate builds the caravans in turn, and each
 * new one checks its revealed count and race set against those built before it. Each caravan reads
 * the generator in a fixed order: revealed count, races, villagers, bonus goods, then bonus
 * effects. Reordering these steps changes what a seed produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.WorldMap;
using UnityEngine;
using Random = System.Random;

namespace Rendania.Services.Meta
{

    public class CaravanGenerator : Serviceable
    {
        /// <summary>
        /// Cap on rerolls when looking for a value no earlier caravan has; after it the next roll
        /// is used unchecked.
        /// </summary>
        private const int MaxRandomTries = 10;

        private readonly int amount;
        private readonly Random rng;
        private readonly CycleEffectsState cycleEffects;

        private EmbarkConfig Config => Settings.embarkConfig;

        public CaravanGenerator(int seed, int amount, CycleEffectsState cycleEffects)
        {
            this.amount = amount;
            this.cycleEffects = cycleEffects;
            rng = new(seed);
        }

        public List<EmbarkCaravanState> Generate()
        {
            List<EmbarkCaravanState> result = new();
            for (int i = 0; i < this.amount; i++)
            {
                result.Add(GenerateCaravan(result));
            }

            return result;
        }

        private EmbarkCaravanState GenerateCaravan(List<EmbarkCaravanState> current)
        {
            var caravan = new EmbarkCaravanState();
            // Races must be set before villagers, which are drawn from caravan.races limited to
            // caravan.revealedRaces.
            caravan.revealedRaces = GetUniqueRevealedRaces(current);
            caravan.races = GenerateUniqueRaces(current);
            caravan.villagers = GenerateVillagerFrom(caravan.races, caravan.revealedRaces);
            caravan.embarkGoods = GenerateGoods();
            caravan.bonusEmbarkGoods = GenerateBonusGoods();
            caravan.embarkEffects = GenerateEffects();
            caravan.bonusEmbarkEffects = GenerateBonusEffects();
            return caravan;
        }

        private int GetUniqueRevealedRaces(List<EmbarkCaravanState> current)
        {
            for (int i = 0; i < MaxRandomTries; i++)
            {
                // Next(1, 3) yields 1 or 2, so once two caravans hold both values, every try for a
                // later caravan fails and the fallback roll decides.
                int revealed = rng.Next(1, 3);
                if (this.IsUnique(revealed, current))
                {
                    return revealed;
                }
            }

            return rng.Next(1, 3);
        }

        private bool IsUnique(int revealedRaces, List<EmbarkCaravanState> current)
        {
            foreach (EmbarkCaravanState state in current)
            {
                if (revealedRaces == state.revealedRaces)
                {
                    return false;
                }
            }

            return true;
        }

        private List<string> GenerateVillagerFrom(List<string> races, int revealedRaces)
        {
            // Villager rolls run on their own Random seeded by one draw, so the main sequence
            // advances exactly one step however many villagers are made.
            var sub = new Random(rng.Next());
            // Only the first revealedRaces races of a shuffled order are eligible, so with
            // revealedRaces 1 every villager is of one race.
            var pickable = races.ShuffleToNew(sub).Take(revealedRaces);
            var amount = GetVillagersAmount(sub);
            var result = new List<string>();
            for (int i = 0; i < amount; i++)
            {
                result.Add(pickable.RandomElement(sub));
            }

            return result;
        }

        private int GetVillagersAmount(Random rng)
        {
            // Never fewer than Settings.gameplayRaces: with 3 races, a roll of 1 plus a cycle
            // bonus of 1 gives 3, while a roll of 6 plus 1 gives 7.
            return Mathf.Max(Settings.gameplayRaces, Config.embarkVillagersAmount.Random(rng) + cycleEffects.bonusEmbarkVillagers);
        }

        private List<string> GenerateUniqueRaces(List<EmbarkCaravanState> current)
        {
            for (int i = 0; i < MaxRandomTries; i++)
            {
                var revealed = GetRandomRaces();
                if (this.AreUnique(revealed, current))
                {
                    return revealed;
                }
            }

            return GetRandomRaces();
        }

        private bool AreUnique(List<string> races, List<EmbarkCaravanState> current)
        {
            foreach (var state in current)
            {
                if (this.AreRacesSame(races, state.races))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares position by position over toPick, which detects equal sets because
        /// GetRandomRaces sorts its result by race order.
        /// </summary>
        private bool AreRacesSame(List<string> toPick, List<string> picked)
        {
            for (int i = 0; i < toPick.Count; i++)
            {
                if (toPick[i] != picked[i])
                {
                    return false;
                }
            }

            return true;
        }

        private List<string> GetRandomRaces()
        {
            // Unlocked races are kept in shuffled order up to gameplayRaces and then sorted: a
            // shuffle of C, A, D, B with gameplayRaces 3 keeps C, A, D and returns A, C, D if that
            // is their order.
            return Settings.Races.ShuffleToNew(rng)
                .Where(MetaConditionsService.IsUnlocked)
                .Take(Settings.gameplayRaces)
                .OrderBy(r => r.order)
                .Select(r => r.Name)
                .ToList();
        }

        private List<Good> GenerateGoods()
        {
            // The embark factor scales only the always-included and meta caravan goods, and cycle
            // bonus goods join afterwards at their own amounts. The list is sorted by category
            // order ascending, then by good order descending.
            return Config.caravanGoodsAlwaysIncluded.Select(g => g.ToGood())
                .Concat(GetMetaEmbarkGoods())
                .Unify()
                .Select(MultiplyByEmbarkFactor)
                .Concat(GetCycleEmbarkGoods())
                .Unify()
                .OrderBy(g => Settings.GetGood(g.name).category.order)
                .ThenByDescending(g => Settings.GetGood(g.name).order)
                .ToList();
        }

        private List<Good> GenerateBonusGoods()
        {
            // Each randomized table adds whatever its GetRandom roll returns, and all of it is
            // scaled by the embark factor.
            return Config.caravanGoodsRandomized.SelectMany(table => table.GetRandom(rng))
                .Unify()
                .Select(MultiplyByEmbarkFactor)
                .OrderBy(g => Settings.GetGood(g.name).category.order)
                .ThenByDescending(g => Settings.GetGood(g.name).order)
                .ToList();
        }

        private List<string> GenerateEffects()
        {
            return this.cycleEffects.bonusEmbarkEffects.ToList();
        }

        private List<string> GenerateBonusEffects()
        {
            return Config.caravanEffectsRandomized.SelectMany(table => table.GetRandom(rng))
                .Select(e => e.Name)
                .ToList();
        }

        private Good MultiplyByEmbarkFactor(Good raw)
        {
            return new(raw.name, MetaPerksService.GetEmbarkGoodsAmount(raw.amount));
        }

        private IEnumerable<Good> GetMetaEmbarkGoods()
        {
            return MetaStateService.Content.caravanGoods.Select(pair => new Good(pair.Key, pair.Value));
        }

        private IEnumerable<Good> GetCycleEmbarkGoods()
        {
            return this.cycleEffects.bonusEmbarkGoods;
        }
    }

}
