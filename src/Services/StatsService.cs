/*
 * Collects per-game statistics into the GameStats object held by the state service, so every
 * counter lives in that shared state and not in this class. During loading it initialises a
 * meta-stats updater with the service's destroy disposables and subscribes handlers to events from
 * the reputation, blackboard, resources, deposits and cornerstones services. Other gameplay code
 * reports events directly through the public methods (goods produced, needs satisfied, trades,
 * deaths, glades, trade routes, wildcards), and the getters read the same counters back. Only the
 * end of the game is forwarded to the meta updater; it changes no counter here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services.Meta;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class StatsService : GameService, IStatsService
    {
        /// <summary>
        /// Owned by this service; Init ties it to destroyDisposables, and it receives the win or
        /// loss result when the game finishes.
        /// </summary>
        readonly MetaStatsGameUpdater metaStatsUpdater = new MetaStatsGameUpdater();
        
        /// <summary>
        /// Resolved on every access, so each handler writes into whatever GameStats the state
        /// service holds at that moment.
        /// </summary>
        GameStats Stats => Serviceable.StateService.Stats;

        /// <summary>
        /// Both setup steps run synchronously before the base loading task is returned, so all
        /// handlers are subscribed by the time loading completes.
        /// </summary>
        protected override UniTask OnLoading()
        {
            SetUpMetaUpdater();
            PrepareForEvents();
            return base.OnLoading();
        }

        private void SetUpMetaUpdater()
        {
            metaStatsUpdater.Init(destroyDisposables);
        }

        /// <summary>
        /// Every subscription goes into destroyDisposables, so all handlers stop together when the
        /// service is destroyed; running this setup twice would count each event twice.
        /// </summary>
        private void PrepareForEvents()
        {
            Serviceable.ReputationService.OnReputationPenaltyChanged.Subscribe(OnReputationPenaltyChanged)
                .AddTo(destroyDisposables);

            // RelicResolved is public and doubles as this handler; it records only relics whose
            // model is a glade event.
            Serviceable.GameBlackboardService.OnRelicResolved
                .Subscribe(RelicResolved)
                .AddTo(destroyDisposables);

            Serviceable.ResourcesService.OnResourceRemoved
                .Subscribe(OnResourceRemoved)
                .AddTo(destroyDisposables);

            Serviceable.DepositsService.OnDepositRemovalRequested
                .Subscribe(OnDepositRemoved)
                .AddTo(destroyDisposables);

            Serviceable.DepositsService.OnChargeUsed
                .Subscribe(OnDepositChargeUsed)
                .AddTo(destroyDisposables);

            Serviceable.GameBlackboardService.OnBlightCystSpawned
                .Subscribe(OnCystSpawned)
                .AddTo(destroyDisposables);

            Serviceable.GameBlackboardService.OnBlightCystRemoved
                .Subscribe(OnCystRemoved)
                .AddTo(destroyDisposables);

            Serviceable.GameBlackboardService.OnBlightCystBurned
                .Subscribe(OnBlightCystBurned)
                .AddTo(destroyDisposables);

            // Each event counts one use of the water type returned by the workshop.
            Serviceable.GameBlackboardService.OnWaterUsed
                .Subscribe(WaterUsed)
                .AddTo(destroyDisposables);
            
            Serviceable.CornerstonesService.OnRewardsPicked
                .Subscribe(OnCornerstonePicked)
                .AddTo(destroyDisposables);
            
            Serviceable.GameBlackboardService.BuildingMoveFinished
                .Subscribe(OnBuildingMoved)
                .AddTo(destroyDisposables);
            
            Serviceable.GameBlackboardService.BuildingFinished
                .Subscribe(OnBuildingFinished)
                .AddTo(destroyDisposables);

            Serviceable.GameBlackboardService.OnHearthCorrupted
                .Subscribe(OnHearthCorrupted)
                .AddTo(destroyDisposables);
            
            Serviceable.GameBlackboardService.OnHubLeveledUp
                .Subscribe(OnHubLeveledUp)
                .AddTo(destroyDisposables);
        }

        /// <summary>
        /// Keeps a high-water mark: the event payload is ignored and the current penalty is read
        /// from the game objectives. Example: stored 3, current 2 leaves 3; current 5 raises it to
        /// 5.
        /// </summary>
        private void OnReputationPenaltyChanged()
        {
            Stats.maxReputationPenalty = Mathf.Max(
                Stats.maxReputationPenalty, 
                Serviceable.StateService.GameObjectives.reputationPenalty
            );
        }

        public int GetProducedAmount(string goodName)
        {
            return Stats.producedGoods.GetSafe(goodName);
        }

        public int GetProducedCycles(string goodName)
        {
            return Stats.producedCycles.GetSafe(goodName);
        }

        public int GetWaterUsed(WaterModel water)
        {
            return Stats.waterUsed.GetSafe(water.Name);
        }

        public int GetSatisfiedNeedsAmount(string needName)
        {
            return Stats.satisfiedNeeds.GetSafe(needName);
        }

        /// <summary>
        /// Walks every need in the settings and sums the satisfied counts of those whose category
        /// matches; needs of other categories add 0. Example: two matching needs satisfied 4 and 1
        /// times give 5.
        /// </summary>
        public int GetSatisfiedNeedsAmount(NeedCategoryModel category)
        {
            return Serviceable.Settings.Needs.Sum(n => n.category == category ? GetSatisfiedNeedsAmount(n.Name) : 0);
        }

        public int GetResourcesRemovedAmount()
        {
            return Stats.resourcesRemoved;
        }

        public int GetDepositsRemovedAmount()
        {
            return Stats.depositsRemoved;
        }

        public int GetDepositsChargeUsedAmount()
        {
            return Stats.depositsChargesUsed;
        }

        /// <summary>
        /// Each list entry counts as its own production cycle, so the same good appearing twice
        /// adds two cycles.
        /// </summary>
        public void GoodsProduced(IList<Good> goods)
        {
            foreach (var good in goods)
            {
                GoodProduced(good);
            }
        }

        public void GoodProduced(GoodRef goodRef)
        {
            GoodProduced(goodRef.ToGood());
        }

        /// <summary>
        /// A name is added to producedGoods and producedCycles together, which keeps both
        /// dictionaries on the same keys; the check on producedGoods alone relies on that. Example:
        /// producing 3 of a good, then 2 more, gives an amount of 5 and 2 cycles.
        /// </summary>
        public void GoodProduced(Good good)
        {
            if (!Stats.producedGoods.ContainsKey(good.name))
            {
                Stats.producedGoods.Add(good.name, 0);
                Stats.producedCycles.Add(good.name, 0);
            }

            Stats.producedGoods[good.name] += good.amount;
            Stats.producedCycles[good.name]++;
        }

        public void NeedSatisfied(string needName)
        {
            Stats.satisfiedNeeds.Change(needName, 1);
        }

        public void WaterUsed(Workshop workshop)
        {
            Stats.waterUsed.Change(workshop.GetWaterType().Name, 1);
        }

        /// <summary>
        /// Every trade adds its value to the total; only trades flagged as goods sold also add to
        /// goodsSoldInAmbers. Example: a sale worth 10 then a purchase worth 4 give a total of 14
        /// and 10 sold.
        /// </summary>
        public void TradeCompleted(float value, bool goodsSold)
        {
            Stats.tradeValueInAmbers += value;

            if (goodsSold)
            {
                Stats.goodsSoldInAmbers += value;
            }
        }

        /// <summary>
        /// Each call increments exactly one counter: a villager whose leaving flag is set counts as
        /// having left, any other as dead.
        /// </summary>
        public void VillagerDied(Villager villager)
        {
            if (villager.state.isLeaving)
            {
                Stats.leftVillagers++;
            }
            else
            {
                Stats.deadVillagers++;
            }
        }

        public void RelicResolved(Relic relic)
        {
            if (!relic.model.isGladeEvent)
                return;

            Stats.relicsResolved.Add(CreateRelicResolvedState(relic));
        }
        
        /// <summary>
        /// Captures the model name, the decision index from GetSafeDecisionIndex and the game time
        /// at the moment of resolution.
        /// </summary>
        private RelicResolvedState CreateRelicResolvedState(Relic relic) => new()
        {
            model = relic.model.Name,
            decisionIndex = relic.GetSafeDecisionIndex(),
            time = Serviceable.GameTime,
        };

        /// <summary>
        /// Each discovery appends an entry with its danger level and time; the counting methods
        /// below filter this list.
        /// </summary>
        public void GladeDiscovered(DangerLevel level)
        {
            Stats.gladesDiscovered.Add(new GladeDiscoveredState()
            {
                level = level,
                time = Serviceable.GameTime
            });
        }

        public int CountDiscoveredGlades()
        {
            return Stats.gladesDiscovered.Count;
        }

        /// <summary>
        /// Uses the enum ordering, so glades at minLevel and every higher level are counted.
        /// </summary>
        public int CountDiscoveredGlades(DangerLevel minLevel)
        {
            return Stats.gladesDiscovered.Count(g => g.level >= minLevel);
        }

        public int CountDiscoveredGladesOfLevel(DangerLevel level)
        {
            return Stats.gladesDiscovered.Count(g => g.level == level);
        }

        /// <summary>
        /// The removed resource is ignored; only the total count grows.
        /// </summary>
        public void OnResourceRemoved(NaturalResource resource)
        {
            Stats.resourcesRemoved++;
        }

        private void OnDepositRemoved(ResourceDeposit deposit)
        {
            Stats.depositsRemoved++;
        }

        private void OnDepositChargeUsed(ResourceDeposit deposit)
        {
            Stats.depositsChargesUsed++;
        }

        public void TradeRouteStarted()
        {
            Stats.tradeRoutesStarted++;
        }

        /// <summary>
        /// Only the price amount of each collected route is kept.
        /// </summary>
        public void TradeRouteCollected(RouteState state)
        {
            Stats.tradeRoutesCollected.Add(new StartedTradeRouteState()
            {
                price = state.price.amount
            });
        }

        public void OnCystSpawned()
        {
            Stats.cystsSpawned++;
        }

        public void OnCystRemoved()
        {
            Stats.cystsRemoved++;
        }

        public void OnBlightCystBurned()
        {
            Stats.cystsBurned++;
        }

        public void WildcardGained(int amount)
        {
            Stats.wildcardsGained += amount;
        }

        public void GameFinished(bool hasWon)
        {
            metaStatsUpdater.GameFinished(hasWon);
        }

        /// <summary>
        /// A null effect adds nothing to the picked list.
        /// </summary>
        public void OnCornerstonePicked(EffectModel effect)
        {
            if (effect == null)
            {
                return;
            }
            
            Stats.cornerstonesPicked.Add(effect.Name);
        }

        private void OnBuildingMoved(Building building)
        {
            Stats.buildingsMovedAmount++;
        }

        private void OnHearthCorrupted()
        {
            Stats.hearthCorruptedAmount++;
        }

        /// <summary>
        /// Keeps the highest hub index seen; a level-up reporting a lower or equal index leaves it
        /// unchanged.
        /// </summary>
        private void OnHubLeveledUp(Hearth hearth)
        {
            if (Stats.maxHubLevel < hearth.state.hubIndex)
            {
                Stats.maxHubLevel = hearth.state.hubIndex;
            }
        }

        /// <summary>
        /// Only finished buildings that are Institutions are counted; every other building type is
        /// ignored.
        /// </summary>
        private void OnBuildingFinished(Building building)
        {
            if (building is Institution)
            {
                Stats.institutionsBuildAmount++;
            }
        }
    }
}
