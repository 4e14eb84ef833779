/*
 * Tracks meta currency balances kept in the meta economy state and works out world-map rewards.
 * Add raises three tallies: the balance, the current-cycle total and the lifetime total. Remove
 * lowers only the balance, so the cycle and lifetime totals are untouched by spending.
 * GetCurrenciesFor gathers rewards from every untaken field within one cubic step of a position
 * and merges them by currency name, after difficulty scaling and perk adjustment. The
 * good-to-currency map is built in OnLoading, so IsMetaCurrency, GetMetaCurrency and GetGainFor
 * need loading to have run first.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class MetaEconomyService : MetaService, IMetaEconomyService
    {
        #region Database

        /// <summary>
        /// Resolved through MetaStateService on every access rather than cached, so it always reads
        /// the state that service currently holds.
        /// </summary>
        private MetaEconomyState State => Serviceable.MetaStateService.Economy;

        private Dictionary<GoodModel, MetaCurrencyModel> goodCurrencyMap;

        #endregion

        #region IService

        protected override UniTask OnLoading()
        {
            MapGoods();

            return base.OnLoading();
        }

        #endregion

        private void MapGoods()
        {
            // ToDictionary throws if two configured meta currencies share the same good, so each
            // good may back at most one currency.
            goodCurrencyMap = Serviceable.Settings.metaCurrencies
                .ToDictionary(mc => mc.good, mc => mc);
        }

        #region Currencies

        public int GetAmount(MetaCurrencyModel model) => GetAmount(model.Name);

        public int GetAmount(string name)
        {
            // A name that was never stored reads as zero instead of throwing KeyNotFoundException.
            if (!State.metaCurrencies.ContainsKey(name))
                return 0;

            return State.metaCurrencies[name];
        }

        public int GetCycleAmount(MetaCurrencyModel model) => GetCycleAmount(model.Name);

        public int GetCycleAmount(string name)
        {
            return State.currentCycleMetaCurrencies.GetSafe(name);
        }

        public long GetLifetimeAmount(MetaCurrencyModel model) => GetLifetimeAmount(model.Name);

        public long GetLifetimeAmount(string name)
        {
            return State.lifetimeMetaCurrencies.GetSafe(name);
        }

        public void Add(MetaCurrency currency)
        {
            // The same amount goes into all three dictionaries, so balance, cycle and lifetime
            // totals move together on gains.
            State.metaCurrencies.Change(currency.name, currency.amount);
            State.currentCycleMetaCurrencies.Change(currency.name, currency.amount);
            State.lifetimeMetaCurrencies.Change(currency.name, currency.amount);
        }

        public void Remove(MetaCurrency currency)
        {
            // The sufficiency check runs only when assertions are enabled; the subtraction below
            // runs either way.
            if (DebugModes.Assertions)
                Assert.IsTrue(Have(currency), $"Not enough to remove {currency}");

            // Seeding an absent name with zero lets the indexer subtraction run without a
            // KeyNotFoundException.
            if (!State.metaCurrencies.ContainsKey(currency.name))
                State.metaCurrencies.Add(currency.name, 0);

            State.metaCurrencies[currency.name] -= currency.amount;
        }

        public void Remove(MetaCurrencyRef[] currencies)
        {
            foreach (var c in currencies)
            {
                Remove(c.ToCurrency());
            }
        }

        public bool Have(MetaCurrency currency)
        {
            // A zero amount counts as held even for a currency that was never stored.
            if (currency.amount == 0)
                return true;

            if (!State.metaCurrencies.ContainsKey(currency.name))
                return false;

            // Same as balance >= amount: with a balance of 5, an amount of 5 gives true and 6
            // gives false.
            return !(GetAmount(currency.name) < currency.amount);
        }

        /// <summary>
        /// An empty array returns true; the loop stops at the first currency not covered.
        /// </summary>
        public bool Have(MetaCurrencyRef[] currencies)
        {
            foreach (var c in currencies)
            {
                if (Have(c.ToCurrency()))
                    continue;

                return false;
            }

            return true;
        }

        #endregion

        #region World Rewards

        /// <summary>
        /// Fields at cubic distance 0 or 1 count and taken fields are skipped, so at most the
        /// centre and its ring of neighbours contribute.
        /// </summary>
        public List<MetaCurrency> GetCurrenciesFor(Vector3Int cubicPos, DifficultyModel difficulty)
        {
            var rewards = new Dictionary<string, int>();

            foreach (var field in Serviceable.WorldStateService.Fields.Values)
            {
                if (field.taken || field.@field.CubicDistanceTo(cubicPos) > 1)
                    continue;

                // isNearby is false only for the field exactly at cubicPos, which therefore gets
                // the biome base reward; neighbours get the nearby reward.
                AddCurrenciesForField(rewards, field, field.@field != cubicPos, difficulty);
            }

            return rewards
                .Select(pair => new MetaCurrency(pair))
                .ToList();
        }

        private void AddCurrenciesForField(Dictionary<string, int> dict, WorldFieldState field, bool isNearby,
            DifficultyModel difficulty)
        {
            AddCurrency(dict, GetCurrencyFor(field, isNearby, difficulty));

            // Modifier rewards are added only for fields that have a modifier, on top of the base
            // or nearby reward.
            if (!Serviceable.WorldStateService.HasModifier(field.field))
                return;

            foreach (var reward in Serviceable.WorldStateService.GetRevealedModifierModel(field.field).rewards)
            {
                AddCurrency(dict, GetCurrencyOnField(field, reward, difficulty));
            }
        }

        private void AddCurrency(Dictionary<string, int> dict, MetaCurrency raw)
        {
            // None rewards are dropped before perks are applied.
            if (raw.IsNone())
                return;

            var currency = Serviceable.MetaPerksService.GetMetaCurrencyGain(raw);
            // Perk-adjusted amounts are summed per currency name; 3 and then 2 of the same
            // currency give 5.
            if (dict.ContainsKey(currency.name))
            {
                dict[currency.name] += currency.amount;
                return;
            }

            dict.Add(currency.name, currency.amount);
        }

        public MetaCurrency GetCurrencyFor(WorldFieldState field, bool isNearby, DifficultyModel difficulty)
        {
            if (isNearby)
                return GetNearbyCurrencyFor(field, Serviceable.Settings.GetBiome(field.biome), difficulty);

            return GetBaseCurrencyFor(field, Serviceable.Settings.GetBiome(field.biome), difficulty);
        }

        public MetaCurrency GetBaseCurrencyFor(WorldFieldState field, BiomeModel biome, DifficultyModel difficulty)
        {
            if (!biome.haseBaseReward)
                return MetaCurrency.None;

            return GetCurrencyOnField(field, biome.baseMetaCurrency, difficulty);
        }

        public MetaCurrency GetNearbyCurrencyFor(WorldFieldState field, BiomeModel biome, DifficultyModel difficulty)
        {
            if (!biome.haseNearbyReward)
                return MetaCurrency.None;

            return GetCurrencyOnField(field, biome.nearbyMetaCurrency, difficulty);
        }

        public MetaCurrency GetCurrencyOnField(WorldFieldState field, MetaCurrencyRef currency,
            DifficultyModel difficulty)
        {
            if (currency == null)
                return MetaCurrency.None;

            // With no difficulty the currency is returned unscaled; otherwise it is multiplied by
            // rewardsMultiplier.
            if (difficulty == null)
                return currency.ToCurrency();

            return currency.ToCurrency() * difficulty.rewardsMultiplier;
        }


        public bool IsLastLevel(LevelState state)
        {
            // Demo builds stop at maxDemoLevel; full builds stop at the last index of the levels
            // array, so 10 configured levels make level 9 the last.
            if (Serviceable.Build.isDemo)
                return state.level >= Serviceable.IronmanService.MetaConfig.maxDemoLevel;

            return state.level >= Serviceable.IronmanService.MetaConfig.levels.Length - 1;
        }

        #endregion


        public bool IsMetaCurrency(GoodModel good) => goodCurrencyMap.ContainsKey(good);

        public MetaCurrencyModel GetMetaCurrency(GoodModel good) => goodCurrencyMap[good];

        public int GetGainFor(GoodRef good, DifficultyModel difficulty) => GetGainFor(good.ToGood(), difficulty);

        public int GetGainFor(Good good, DifficultyModel difficulty)
        {
            // GetMetaCurrency uses the dictionary indexer, so the good must be one that
            // IsMetaCurrency accepts or a KeyNotFoundException is thrown.
            var r = new MetaCurrency(GetMetaCurrency(Serviceable.Settings.GetGood(good)).Name, good.amount);
           // Difficulty scaling is applied before perks, and here difficulty has no null fallback
           // as it does in GetCurrencyOnField.
           return Serviceable.MetaPerksService.GetMetaCurrencyGain(r * difficulty.rewardsMultiplier).amount;
        }
    }
}
