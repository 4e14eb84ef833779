/*
 * Keeps meta currency accounts: current, cycle and lifetime amounts, each by model or by name.
 * Currencies are added, removed and checked for ownership. It also works out the currency a world
 * field or cubic position yields for a difficulty. Lifetime amounts are long, while current and
 * cycle amounts are int.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.WorldMap;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Services
{
    public interface IMetaEconomyService : IMetaService, IService
    {
        int GetAmount(MetaCurrencyModel model);
        int GetAmount(string name);
        int GetCycleAmount(MetaCurrencyModel model);
        int GetCycleAmount(string name);
        long GetLifetimeAmount(MetaCurrencyModel model);
        long GetLifetimeAmount(string name);
        void Add(MetaCurrency currency);
        void Remove(MetaCurrency currency);
        /// <summary>
        /// Remove and Have also accept arrays of MetaCurrencyRef.
        /// </summary>
        void Remove(MetaCurrencyRef[] currencies);
        bool Have(MetaCurrency currency);
        bool Have(MetaCurrencyRef[] currency);
        /// <summary>
        /// difficulty is optional here and defaults to null, and the caller supplies isNearby.
        /// </summary>
        MetaCurrency GetCurrencyFor(WorldFieldState field, bool isNearby, DifficultyModel difficulty = null);
        MetaCurrency GetCurrencyOnField(WorldFieldState field, MetaCurrencyRef currency, DifficultyModel difficulty);
        List<MetaCurrency> GetCurrenciesFor(Vector3Int cubicPos, DifficultyModel difficulty);
        bool IsLastLevel(LevelState state);
        /// <summary>
        /// Links ordinary goods to meta currencies: a check, a lookup of the matching currency
        /// model, and a gain for a given difficulty.
        /// </summary>
        bool IsMetaCurrency(GoodModel good);
        MetaCurrencyModel GetMetaCurrency(GoodModel good);
        int GetGainFor(GoodRef good, DifficultyModel difficulty);
        int GetGainFor(Good good, DifficultyModel difficulty);
    }
}
