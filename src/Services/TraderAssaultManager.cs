/*
 * Resolves an assault on a visiting trader. It builds a result of stolen goods, stolen trader
 * effects, killed villagers and consequence effects, applies it to the settlement, then ends the
 * visit. AssaultTrader stores the trader and visit in fields that every helper reads, so it must
 * set them before anything else. For extra visits the source building and the extra visit entry
 * are removed too, and traderAssaultedSubject fires before the result is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Model.Trade;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class TraderAssaultManager : Serviceable
    {
        public readonly Subject<TraderModel> traderAssaultedSubject = new();
        
        TradeState State => StateService.Trade;
        Buildings.Storage Storage => StorageService.GetStorage();

        TraderModel trader;
        TraderVisitState visit;
        TraderAssaultResult result;

        public TraderAssaultResult AssaultTrader(TraderModel trader, TraderVisitState visit)
        {
            this.trader = trader;
            this.visit = visit;
            
            result = CreateAssaultResult();
            ApplyResult(result);
            // AdjustStateToAssault clears State.visit, but the visit field still holds the object,
            // so RemoveSource and RemoveVisit can use it afterwards.
            AdjustStateToAssault();
            RemoveSource();
            RemoveVisit();
            
            traderAssaultedSubject.OnNext(trader);
            return result;
        }

        TraderAssaultResult CreateAssaultResult() => new()
        {
            goods = CalculateStolenGoods(),
            stolenEffects = CalculateStolenEffects(GetEffectsLeft()),
            villagersKilled = CalculateKilledVillagers(),
            consequences = CalculateConsequences(),
        };

        IEnumerable<string> GetEffectsLeft()
        {
            // Only effects whose flag is false are candidates for stealing.
            return visit
                .effects
                .Where(e => e.Value == false)
                .Select(e => e.Key);
        }

        List<Good> CalculateStolenGoods()
        {
            // The share is taken of all goods, empty ones included, but capped by the non-empty
            // count. Example: 10 goods, 7 of them non-empty, and a percentage of 0.4 give round(4)
            // = 4 goods, picked at random.
            int amount = Mathf.Min(
                visit.goods.Count(g => g.amount > 0),
                Mathf.RoundToInt(visit.goods.Length * trader.percentageOfStolenGoods));

            return ListShuffler
                .ShuffleToNew(
                    visit
                        .goods
                        .Where(g => g.amount > 0)
                        .ToList())
                .Take(amount)
                .ToList();
        }

        List<EffectModel> CalculateStolenEffects(IEnumerable<string> effectsLeft)
        {
            // effectsLeft is a lazy query over visit.effects, evaluated again by each Count and by
            // the Select.
            int amount = Mathf.Min(
                effectsLeft.Count(),
                Mathf.RoundToInt(effectsLeft.Count() * trader.percentageOfStolenEffects));

            return ListShuffler
                .ShuffleToNew(
                    effectsLeft
                        .Select(e => Settings.GetEffect(e))
                        .ToList())
                .Take(amount)
                .ToList();
        }

        int CalculateKilledVillagers()
        {
            // When penalties are blocked nobody dies; otherwise the drawn number is capped at the
            // current villager count.
            if (EffectsService.AreTraderAttackPenaltiesBlocked())
            {
                return 0;
            }

            return Mathf.Min(
                VillagersService.VillagerCount,
                trader.villagersKilledInAssault.Random());
        }

        List<EffectModel> CalculateConsequences() => trader
            .assaultEffects
            .Concat(
                StateService
                    .Effects
                    .traderAssaultExtraConsequence
                    .Select(Settings.GetEffect)
            )
            .ToList();

        void ApplyResult(TraderAssaultResult result)
        {
            // Stolen goods go into the player's storage, and stolen effects are applied like any
            // other effect, before villagers die and consequences apply.
            foreach (var good in result.goods)
            {
                Storage.Store(good);
            }

            foreach (var effect in result.stolenEffects)
            {
                effect.Apply();
            }

            VillagersService.KillVillagers(result.villagersKilled, Characters.Villagers.VillagerLossType.Death, Biome.trade.villagerDeathReason.key);

            foreach (var effect in result.consequences)
            {
                effect.Apply();
            }
        }

        void AdjustStateToAssault()
        {
            State.lastDeparture = GameTime;
            State.assaultedTraders.Add(trader.Name);
            State.visit = null;
        }

        void RemoveSource()
        {
            // Regular visits have no source building to remove; for extra visits the building is
            // removed only if it still exists.
            if (!visit.isExtra)
            {
                return;
            }

            if (!BuildingsService.HasBuilding(visit.sourceId))
            {
                return;
            }

            BuildingsService.GetBuilding(visit.sourceId).Remove(false);
        }

        void RemoveVisit()
        {
            if (!visit.isExtra)
            {
                return;
            }

            State.extraVisits.Remove(visit);
        }
    }
}
