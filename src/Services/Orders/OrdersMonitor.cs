/*
 * Tracks progress on the objectives of active orders by sending game events and a periodic tick to
 * the logic object that judges each objective. Init registers objectives of orders already in
 * progress, then subscribes to order start and finish events, to a recurring interval and to many
 * game event streams, all tied to the caller's CompositeDisposable. Each objective is stored in a
 * dictionary chosen by its logic type and keyed by its ObjectiveState, so every handler or update
 * loop visits only the objectives of the kinds it concerns; DropOrder removes them again. Each
 * tick measures elapsed game time once and passes it to the time-based logics. It then recomputes
 * each order's canCount and completed flags across its timed objectives.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.Services;
using UniRx;

namespace Rendania.Services.Orders
{
    /// <summary>
    /// Init must run before anything else, because it fills the disposables field that every
    /// subscription and Dispose use. After that, the class is driven only by the subscribed events
    /// and the interval tick.
    /// </summary>
    public class OrdersMonitor : Serviceable, IDisposable
    {
        /// <summary>
        /// The order of steps matters: the field must hold the container before any Prepare call
        /// adds to it, and ReadTime must run before the interval starts so the first tick measures
        /// from Init rather than from zero. Objectives of orders already in progress are registered
        /// before the order events are subscribed.
        /// </summary>
        public void Init( CompositeDisposable disposables )
        {
            this.disposables = disposables;
            // With GameTime at 120 here, the first tick at 120.2 yields an updateDelta of 0.2
            // instead of 120.2.
            ReadTime();
            // Registers objectives that were already running when this monitor was created,
            // because no start event will arrive for them.
            MonitorCurrentOrders();
            PrepareForOrders();
            PrepareSlowUpdate();

            // Each of the following calls subscribes one group of game events. Each handler
            // forwards its event to the dictionaries whose logics react to it.
            PrepareForGoods();
            PrepareForBuildings();
            PrepareForVillagers();
            PrepareForGlades();
            PrepareForRelics();
            PrepareForTrade();
            PrepareForSacrafice();
            PrepareForNaturalResources();
            PrepareForTradeRoutes();
            PrepareForHostility();
            PrepareForBlight();
            PrepareForWaterUsed();
            PrepareForReputation();
            PrepareForUpgrades();
        }


        private void ReadTime() { lastUpdateTime = GameTime; }

        /// <summary>
        /// External orders from the blackboard and ordinary orders from OrdersService use the same
        /// MonitorOrder and DropOrder paths. An external order is dropped whether it completes or
        /// is canceled.
        /// </summary>
        private void PrepareForOrders() {
            GameBlackboardService.OnExternalOrderStarted.Subscribe( MonitorOrder ).AddTo( disposables );

            GameBlackboardService.OnExternalOrderCompleted.Subscribe( DropOrder ).AddTo( disposables );
            GameBlackboardService.OnExternalOrderCanceled.Subscribe( DropOrder ).AddTo( disposables );

            OrdersService.OnOrderPicked.Subscribe( MonitorOrder ).AddTo( disposables );
            OrdersService.OnOrderCompleted.Subscribe( DropOrder ).AddTo( disposables );
        }


        /// <summary>
        /// Three sources are scanned: picked and unfinished current orders, relics whose order is
        /// unfinished, and the first unfinished kit of each seal. Each qualifying order goes
        /// through the same MonitorOrder path as a newly picked one.
        /// </summary>
        private void MonitorCurrentOrders() {
            foreach ( var order in StateService.Orders.currentOrders ) {
                // Orders not yet picked have nothing to track, and completed orders need no more
                // progress, so both are skipped.
                if ( !order.picked || order.completed ) {
                    continue;
                }
                MonitorOrder( order );
            }
            foreach ( var relic in StateService.Buildings.relics ) {
                // Relic orders are not checked for picked, only for being present and not
                // completed.
                if ( relic.order == null || relic.order.completed ) {
                    continue;
                }
                MonitorOrder( relic.order );
            }
            foreach ( var seal in BuildingsService.Seals.Values ) {
                // GetFirstUncompletedKit is called twice, once for the null test and again for its
                // orders. Only that first kit is monitored; later kits of the seal are not.
                if ( seal.GetFirstUncompletedKit() == null ) {
                    continue;
                }
                foreach ( var order in seal.GetFirstUncompletedKit().orders ) {
                    // A kit's order list may hold null entries. These are skipped along with
                    // completed or failed orders.
                    if ( order == null || order.completed || order.isFailed ) {
                        continue;
                    }
                    MonitorOrder( order );
                }
            }
        }


        /// <summary>
        /// Looks up the order's model in Settings from the state's model reference. That model
        /// supplies the logic list that judges each objective.
        /// </summary>
        private void MonitorOrder( OrderState state ) { MonitorOrder( state, Settings.GetOrder( state.model ) ); }

        /// <summary>
        /// Objectives and logics are paired by position: objective 0 is judged by logic 0, and so
        /// on. Dictionary.Add throws if an objective is already registered, so an order must not be
        /// monitored twice without a DropOrder in between. The throw happens before the order
        /// reaches monitoredOrders.
        /// </summary>
        private void MonitorOrder( OrderState state, OrderModel model ) {
            int index = 0;
            foreach ( var objectiveState in state.objectives ) {
                // GetLogics is called again for every objective. Its result must have at least as
                // many entries as state.objectives, or the index runs past its end and throws.
                MonitorObjective( objectiveState, model.GetLogics( state )[ index++ ] );
            }
            monitoredOrders.Add( state );
        }

        /// <summary>
        /// Initializes the objective, then files it under the dictionary for its logic type. The
        /// cast with as gives null if logic.Type does not match the logic's class. That null would
        /// be stored and later called by a handler loop, so each Type value must belong to the
        /// matching class.
        /// </summary>
        private void MonitorObjective( ObjectiveState objective, OrderLogic logic ) {
            // Runs before the switch, so an objective with an unknown type still gets its initTime
            // and logic initialization before the default case throws.
            InitState( objective, logic );
            switch ( logic.Type ) {
                case OrderLogicType.Good:                        goods.Add( objective, logic as GoodLogic ); break;
                case OrderLogicType.BuildingConstruction:        buildingsConstructions.Add( objective, logic as BuildingConstructionLogic ); break;
                case OrderLogicType.RaceResolveForTime:          raceResolves.Add( objective, logic as RaceResolveForTimeLogic ); break;
                case OrderLogicType.DynamicRaceResolveForTime:   dynamicRaceResolveForTime.Add( objective, logic as DynamicRaceResolveForTimeLogic ); break;
                case OrderLogicType.RaceAmountForTime:           raceAmounts.Add( objective, logic as RaceAmountForTimeLogic ); break;
                case OrderLogicType.NeedSatisfiedForTime:        needSatisfiedForTime.Add( objective, logic as NeedSatisfiedForTimeLogic ); break;
                case OrderLogicType.NeedsCategorySatisfiedForTime:
                    needsCategorySatisfiedForTime.Add( objective, logic as NeedsCategorySatisfiedForTimeLogic );
                    break;
                case OrderLogicType.GladeDiscovery:        gladesDiscovery.Add( objective, logic as GladeDiscoveryLogic ); break;
                case OrderLogicType.GladeDiscoveryInTime:  gladesDiscoveryInTime.Add( objective, logic as GladeDiscoveryInTimeLogic ); break;
                case OrderLogicType.BuildingOwning:        buildingOwning.Add( objective, logic as BuildingOwningLogic ); break;
                case OrderLogicType.NeedServed:            needServed.Add( objective, logic as NeedServedLogic ); break;
                case OrderLogicType.NeedsCategoryServed:   needsCategoryServed.Add( objective, logic as NeedsCategoryServed ); break;
                case OrderLogicType.ProfessionAmount:      professionAmount.Add( objective, logic as ProfessionAmountLogic ); break;
                case OrderLogicType.RelicResolved:         relicsResolve.Add( objective, logic as RelicResolvedLogic ); break;
                case OrderLogicType.RelicsResolvedInTime:  relicsResolvedInTime.Add( objective, logic as RelicsResolvedInTimeLogic ); break;
                case OrderLogicType.TraderValueSold:       traderValueSold.Add( objective, logic as TraderValueSoldLogic ); break;
                case OrderLogicType.TraderTransactionValue:
                    traderTransactionValue.Add( objective, logic as TraderTransactionValueLogic );
                    break;
                case OrderLogicType.TraderMerchandiseBought: traderMerchandiseBought.Add( objective, logic as TraderMerchandiseBoughtLogic ); break;

                case OrderLogicType.IngredientChanged: ingredientsChanged.Add( objective, logic as IngredientChangedLogic ); break;
                case OrderLogicType.RelicIngredientChanged:
                    relicIngredientsChanged.Add( objective, logic as RelicIngredientChangedLogic );
                    break;
                case OrderLogicType.ProfessionRaceAmount:      professionRaceAmount.Add( objective, logic as ProfessionRaceAmountLogic ); break;
                case OrderLogicType.BuildingProduction:        buildingProduction.Add( objective, logic as BuildingProductionLogic ); break;
                case OrderLogicType.GoodProduced:              goodProduced.Add( objective, logic as GoodProducedLogic ); break;
                case OrderLogicType.GoodSold:                  goodSold.Add( objective, logic as GoodSoldLogic ); break;
                case OrderLogicType.GoodSacraficed:            goodSacraficed.Add( objective, logic as GoodSacraficedLogic ); break;
                case OrderLogicType.NaturalResourceDepleted:   naturalResourceDepleted.Add( objective, logic as NaturalResourceDepletedLogic ); break;
                case OrderLogicType.NoNaturalResourceDepletedForTime:
                    noNaturalResourceDepleted.Add( objective, logic as NoNaturalResourceDepletedForTimeLogic );
                    break;
                case OrderLogicType.TradeRouteFinished:  tradeRouteFinished.Add( objective, logic as TradeRouteFinishedLogic ); break;
                case OrderLogicType.TradeRouteWithMinValueFinished:
                    tradeRouteWithMinValueFinished.Add( objective, logic as TradeRouteWithMinValueFinishedLogic );
                    break;

                case OrderLogicType.TradeTownStandingLeveledUp:
                    tradeTownStandingLeveledUp.Add( objective, logic as TradeTownStandingLeveledUpLogic );
                    break;

                case OrderLogicType.HubLeveledUp: hubLeveledUp.Add( objective, logic as HubLeveledUpLogic ); break;

                case OrderLogicType.HostilityForTime:      hostilityForTime.Add( objective, logic as HostilityForTimeLogic ); break;
                case OrderLogicType.HostilityBelowForTime: hostilityBelowForTime.Add( objective, logic as HostilityBelowForTimeLogic ); break;

                case OrderLogicType.CystsAmount:       cystsAmount.Add( objective, logic as CystsAmountLogic ); break;
                case OrderLogicType.CystsRemoved:      cystsRemoved.Add( objective, logic as CystsRemovedLogic ); break;
                case OrderLogicType.TraderAssault:     traderAssault.Add( objective, logic as TraderAssaultLogic ); break;
                case OrderLogicType.UpgradedBuildingOwned:
                    upgradedBuildingOwned.Add( objective, logic as UpgradedBuildingOwnedLogic );
                    break;
                case OrderLogicType.RelicResolvedWithReward: relicResolvedWithReward.Add( objective, logic as RelicResolvedWithRewardLogic ); break;

                case OrderLogicType.StarvingVillagersAmount:
                    starvingVillagersAmount.Add( objective, logic as StarvingVillagersAmountLogic );
                    break;
                case OrderLogicType.NeedsNotAllowedForTime: needsNotAllowedForTime.Add( objective, logic as NeedsNotAllowedForTimeLogic ); break;

                case OrderLogicType.DecorationTypeOwning: decorationTypeOwning.Add( objective, logic as DecorationTypeOwningLogic ); break;

                case OrderLogicType.EnginesAmount:      enginesAmounts.Add( objective, logic as EnginesAmountLogic ); break;
                case OrderLogicType.EnginesConnected:   enginesConnected.Add( objective, logic as EnginesConnectedLogic ); break;
                case OrderLogicType.EnginesLevelForTime: enginesLevelForTime.Add( objective, logic as EnginesLevelForTimeLogic ); break;

                case OrderLogicType.WaterUsed: waterUsed.Add( objective, logic as WaterUsedLogic ); break;
                case OrderLogicType.ReputationGainedFromSource:
                    reputationGainedFromSource.Add( objective, logic as ReputationGainedFromSourceLogic );
                    break;

                // A new OrderLogicType needs a case here, a matching case in DropObjective, a
                // dictionary field, and a handler or update loop. Without the case it throws at
                // registration.
                default: throw new NotImplementedException( logic.Type.ToString() );
            }
        }

        /// <summary>
        /// A positive initTime marks an objective as already initialized, so re-registering
        /// objectives read back at Init keeps their progress. An objective initialized while
        /// GameTime is still 0 keeps initTime 0 and is initialized again the next time it is
        /// monitored.
        /// </summary>
        private void InitState( ObjectiveState objective, OrderLogic logic ) {
            if ( objective.initTime > 0 ) {
                return;
            }
            objective.initTime = GameTime;
            logic.InitState( objective );
        }

        /// <summary>
        /// Dictionary.Remove and List.Remove do nothing when the item is absent, so dropping an
        /// order that was never monitored has no effect. The exception is an objective of an
        /// unknown type, which throws in DropObjective.
        /// </summary>
        private void DropOrder( OrderState order ) {
            foreach ( var objective in order.objectives ) {
                DropObjective( objective );
            }
            monitoredOrders.Remove( order );
        }

        private void DropObjective( ObjectiveState objective ) {
            // Dispatches on objective.type, while registration used logic.Type. The two must
            // agree, or the entry is looked for in the wrong dictionary and stays registered.
            switch ( objective.type ) {
                case OrderLogicType.Good:                        goods.Remove( objective ); break;
                case OrderLogicType.BuildingConstruction:        buildingsConstructions.Remove( objective ); break;
                case OrderLogicType.RaceResolveForTime:          raceResolves.Remove( objective ); break;
                case OrderLogicType.DynamicRaceResolveForTime:   dynamicRaceResolveForTime.Remove( objective ); break;
                case OrderLogicType.RaceAmountForTime:           raceAmounts.Remove( objective ); break;
                case OrderLogicType.GladeDiscovery:              gladesDiscovery.Remove( objective ); break;
                case OrderLogicType.GladeDiscoveryInTime:        gladesDiscoveryInTime.Remove( objective ); break;
                case OrderLogicType.BuildingOwning:              buildingOwning.Remove( objective ); break;
                case OrderLogicType.NeedServed:                  needServed.Remove( objective ); break;
                case OrderLogicType.NeedsCategoryServed:         needsCategoryServed.Remove( objective ); break;
                case OrderLogicType.ProfessionAmount:            professionAmount.Remove( objective ); break;
                case OrderLogicType.RelicResolved:               relicsResolve.Remove( objective ); break;
                case OrderLogicType.RelicsResolvedInTime:        relicsResolvedInTime.Remove( objective ); break;
                case OrderLogicType.TraderValueSold:             traderValueSold.Remove( objective ); break;
                case OrderLogicType.TraderTransactionValue:      traderTransactionValue.Remove( objective ); break;
                case OrderLogicType.TraderMerchandiseBought:     traderMerchandiseBought.Remove( objective ); break;
                case OrderLogicType.NeedSatisfiedForTime:        needSatisfiedForTime.Remove( objective ); break;
                case OrderLogicType.NeedsCategorySatisfiedForTime: needsCategorySatisfiedForTime.Remove( objective ); break;
                case OrderLogicType.IngredientChanged:           ingredientsChanged.Remove( objective ); break;
                case OrderLogicType.RelicIngredientChanged:      relicIngredientsChanged.Remove( objective ); break;
                case OrderLogicType.ProfessionRaceAmount:        professionRaceAmount.Remove( objective ); break;
                case OrderLogicType.BuildingProduction:          buildingProduction.Remove( objective ); break;
                case OrderLogicType.GoodProduced:                goodProduced.Remove( objective ); break;
                case OrderLogicType.GoodSold:                    goodSold.Remove( objective ); break;
                case OrderLogicType.GoodSacraficed:              goodSacraficed.Remove( objective ); break;
                case OrderLogicType.NaturalResourceDepleted:     naturalResourceDepleted.Remove( objective ); break;
                case OrderLogicType.NoNaturalResourceDepletedForTime: noNaturalResourceDepleted.Remove( objective ); break;
                case OrderLogicType.TradeRouteFinished:          tradeRouteFinished.Remove( objective ); break;
                case OrderLogicType.TradeRouteWithMinValueFinished: tradeRouteWithMinValueFinished.Remove( objective ); break;
                case OrderLogicType.TradeTownStandingLeveledUp:  tradeTownStandingLeveledUp.Remove( objective ); break;
                case OrderLogicType.HubLeveledUp:                hubLeveledUp.Remove( objective ); break;
                case OrderLogicType.HostilityForTime:            hostilityForTime.Remove( objective ); break;
                case OrderLogicType.HostilityBelowForTime:       hostilityBelowForTime.Remove( objective ); break;
                case OrderLogicType.CystsAmount:                 cystsAmount.Remove( objective ); break;
                case OrderLogicType.CystsRemoved:                cystsRemoved.Remove( objective ); break;
                case OrderLogicType.TraderAssault:               traderAssault.Remove( objective ); break;
                case OrderLogicType.UpgradedBuildingOwned:       upgradedBuildingOwned.Remove( objective ); break;
                case OrderLogicType.RelicResolvedWithReward:     relicResolvedWithReward.Remove( objective ); break;
                case OrderLogicType.StarvingVillagersAmount:     starvingVillagersAmount.Remove( objective ); break;
                case OrderLogicType.NeedsNotAllowedForTime:      needsNotAllowedForTime.Remove( objective ); break;
                case OrderLogicType.DecorationTypeOwning:        decorationTypeOwning.Remove( objective ); break;
                case OrderLogicType.EnginesAmount:               enginesAmounts.Remove( objective ); break;
                case OrderLogicType.EnginesConnected:            enginesConnected.Remove( objective ); break;
                case OrderLogicType.EnginesLevelForTime:         enginesLevelForTime.Remove( objective ); break;
                case OrderLogicType.WaterUsed:                   waterUsed.Remove( objective ); break;
                case OrderLogicType.ReputationGainedFromSource:  reputationGainedFromSource.Remove( objective ); break;
                default:                                         throw new NotImplementedException( objective.type.ToString() );
            }
        }


        /// <summary>
        /// SlowUpdate runs on each tick of this interval. Elapsed time is measured from GameTime in
        /// UpdateDelta, so the logics receive game-time deltas, not the interval length.
        /// </summary>
        private void PrepareSlowUpdate() {
            RXService.Interval( 0.2f, true ).Subscribe( _ => SlowUpdate() ).AddTo( disposables );
        }

        /// <summary>
        /// Goods added to or removed from storage reach only GoodLogic objectives. Any production
        /// event reaches both the building-production and good-produced objectives.
        /// </summary>
        private void PrepareForGoods() {
            GameBlackboardService.GoodAdded.Subscribe( GoodAdded ).AddTo( disposables );
            GameBlackboardService.GoodRemoved.Subscribe( GoodRemoved ).AddTo( disposables );
            ProductionService.OnAnyProduction.Subscribe( OnAnyProduction ).AddTo( disposables );
        }

        /// <summary>
        /// A finished building is reported to both construction and owning objectives, but a
        /// removed one only to owning objectives. A construction objective is therefore never told
        /// about a demolition. Decorations reach only decoration-type owning objectives.
        /// </summary>
        private void PrepareForBuildings() {
            GameBlackboardService.BuildingFinished.Subscribe( BuildingFinished ).AddTo( disposables );
            GameBlackboardService.FinishedBuildingRemoved.Subscribe( BuildingRemoved ).AddTo( disposables );
            GameBlackboardService.DecorationFinished.Subscribe( DecorationFinished ).AddTo( disposables );
            GameBlackboardService.DecorationRemoved.Subscribe( DecorationRemoved ).AddTo( disposables );
        }

        /// <summary>
        /// Arrivals and departures reach only race-amount objectives. Those objectives are also
        /// updated with elapsed time on every tick.
        /// </summary>
        private void PrepareForVillagers() {
            VillagersService.OnNewVillager.Subscribe( VillagerAdded ).AddTo( disposables );
            VillagersService.OnVillagerRemoved.Subscribe( VillagerRemoved ).AddTo( disposables );
        }

        private void PrepareForGlades() {
            // Glades that count as initial are filtered out before GladeDiscovered, so only glades
            // revealed later can advance discovery objectives.
            GladesService.OnGladeRevealed.Where( GladesService.IsNotInitialGlade ).Subscribe( GladeDiscovered ).AddTo( disposables );
        }

        private void PrepareForRelics() {
            GameBlackboardService.OnRelicResolved.Subscribe( RelicResolved ).AddTo( disposables );
        }

        private void PrepareForTrade() {
            // Four trade streams are subscribed: wares sold as a float value, goods sold, trader
            // assaults, and merchandise bought.
            TradeService.OnWaresSold.Subscribe( MerchandiseSold ).AddTo( disposables );
            TradeService.OnGoodSold.Subscribe( OnGoodSold ).AddTo( disposables );
            TradeService.OnTraderAssaulted.Subscribe( OnTraderAssaulted ).AddTo( disposables );
            TradeService.OnMerchandiseBought.Subscribe( OnTraderMerchandiseBought ).AddTo( disposables );
        }

        private void PrepareForBlight() {
            GameBlackboardService.OnBlightCystSpawned.Subscribe( OnBlightCystSpawned ).AddTo( disposables );
            GameBlackboardService.OnBlightCystBurned.Subscribe( OnBlightCystBurned ).AddTo( disposables );
        }

        private void PrepareForHostility() {
            // The handler receives each value of the hostility Level stream as an int. Hostility
            // objectives are also updated with elapsed time on every tick.
            HostilityService.Level.Subscribe( OnHostilityLevelChanged ).AddTo( disposables );
        }

        private void PrepareForTradeRoutes() {
            TradeRoutesService.OnRouteCollected.Subscribe( OnTradeRouteFinished ).AddTo( disposables );
            TradeRoutesService.OnStandingLeveledUp.Subscribe( OnStandingLeveledUp ).AddTo( disposables );
        }

        private void PrepareForSacrafice() {
            GameBlackboardService.OnGoodSacraficed.Subscribe( OnGoodSacraficed ).AddTo( disposables );
        }

        private void PrepareForNaturalResources() {
            // The removed resource is discarded. Logics are only told that some resource was
            // removed.
            ResourcesService.OnResourceRemoved.Subscribe( _ => OnResourceRemoved() ).AddTo( disposables );
        }

        private void PrepareForWaterUsed() {
            GameBlackboardService.OnWaterUsed.Subscribe( OnWaterUsed ).AddTo( disposables );
        }

        private void PrepareForReputation() {
            ReputationService.OnReputationChanged.Subscribe( OnReputationChanged ).AddTo( disposables );
        }

        private void PrepareForUpgrades() {
            GameBlackboardService.OnBuildingUpgraded.Subscribe( OnBuildingUpgraded ).AddTo( disposables );
        }


        /// <summary>
        /// Each logic receives its own objective as the first argument, and the logic records that
        /// objective's progress. The same pattern holds for every handler below.
        /// </summary>
        private void GoodAdded( Model.Good good ) {
            foreach ( var pair in goods ) {
                pair.Value.GoodAdded( pair.Key, good );
            }
        }

        private void GoodRemoved( Model.Good good ) {
            foreach ( var pair in goods ) {
                pair.Value.GoodRemoved( pair.Key, good );
            }
        }


        /// <summary>
        /// One production event is offered first to the building-production objectives and then to
        /// the good-produced objectives. Each kind decides for itself whether the event counts.
        /// </summary>
        private void OnAnyProduction( BuildingProductionEvent productionEvent ) {
            foreach ( var pair in buildingProduction ) {
                pair.Value.OnAnyProduction( pair.Key, productionEvent );
            }

            foreach ( var pair in goodProduced ) {
                pair.Value.OnAnyProduction( pair.Key, productionEvent );
            }
        }


        /// <summary>
        /// Only the building's BuildingModel is passed on, so objectives compare building kinds,
        /// not individual instances.
        /// </summary>
        private void BuildingFinished( Building building ) {
            foreach ( var pair in buildingsConstructions ) {
                pair.Value.BuildingFinished( pair.Key, building.BuildingModel );
            }

            foreach ( var pair in buildingOwning ) {
                pair.Value.BuildingFinished( pair.Key, building.BuildingModel );
            }
        }

        /// <summary>
        /// Construction objectives are not notified here, only owning ones.
        /// </summary>
        private void BuildingRemoved( Building building ) {
            foreach ( var pair in buildingOwning ) {
                pair.Value.BuildingRemoved( pair.Key, building.BuildingModel );
            }
        }

        /// <summary>
        /// The decoration's model is passed, matching the kind-based comparison used for buildings.
        /// </summary>
        private void DecorationFinished( Decoration decoration ) {
            foreach ( var pair in decorationTypeOwning ) {
                pair.Value.DecorationFinished( pair.Key, decoration.model );
            }
        }

        private void DecorationRemoved( Decoration decoration ) {
            foreach ( var pair in decorationTypeOwning ) {
                pair.Value.DecorationRemoved( pair.Key, decoration.model );
            }
        }


        /// <summary>
        /// The villager's raceModel is passed, so race-amount objectives see only which race
        /// joined.
        /// </summary>
        private void VillagerAdded( Characters.Villagers.Villager villager ) {
            foreach ( var pair in raceAmounts ) {
                pair.Value.VillagerAdded( pair.Key, villager.raceModel );
            }
        }

        private void VillagerRemoved( Characters.Villagers.Villager villager ) {
            foreach ( var pair in raceAmounts ) {
                pair.Value.VillagerRemoved( pair.Key, villager.raceModel );
            }
        }


        /// <summary>
        /// Only plain discovery objectives are notified. The in-time discovery objectives are
        /// checked by polling in UpdateInTimeOrders instead.
        /// </summary>
        private void GladeDiscovered( GladeState glade ) {
            foreach ( var pair in gladesDiscovery ) {
                pair.Value.GladeDiscovered( pair.Key, glade );
            }
        }

        /// <summary>
        /// One resolved relic is offered both to plain relic objectives and to objectives that
        /// require a relic resolved with a reward.
        /// </summary>
        private void RelicResolved( Relic relic ) {
            foreach ( var pair in relicsResolve ) {
                pair.Value.RelicResolved( pair.Key, relic );
            }

            foreach ( var pair in relicResolvedWithReward ) {
                pair.Value.RelicResolved( pair.Key, relic );
            }
        }

        /// <summary>
        /// The same sold value goes to both the value-sold and the transaction-value objectives.
        /// </summary>
        private void MerchandiseSold( float value ) {
            foreach ( var pair in traderValueSold ) {
                pair.Value.OnMerchandiseSold( pair.Key, value );
            }

            foreach ( var pair in traderTransactionValue ) {
                pair.Value.OnMerchandiseSold( pair.Key, value );
            }
        }

        /// <summary>
        /// Goods sold to traders are reported here. Goods delivered by finished trade routes reach
        /// the same goodSold objectives through OnTradeRouteFinished.
        /// </summary>
        private void OnGoodSold( Model.Good good ) {
            foreach ( var pair in goodSold ) {
                pair.Value.GoodSold( pair.Key, good );
            }
        }

        /// <summary>
        /// The bought merchandise arrives as an EffectModel, and that effect is passed through the
        /// logic's OnMerchandiseSold overload.
        /// </summary>
        private void OnTraderMerchandiseBought( EffectModel effect ) {
            foreach ( var pair in traderMerchandiseBought ) {
                pair.Value.OnMerchandiseSold( pair.Key, effect );
            }
        }

        /// <summary>
        /// Only the sacrificed good is passed, and only goodSacraficed objectives are notified.
        /// </summary>
        private void OnGoodSacraficed( Model.Good good ) {
            foreach ( var pair in goodSacraficed ) {
                pair.Value.GoodSacraficed( pair.Key, good );
            }
        }


        /// <summary>
        /// Both depletion kinds hear the same removal. The no-depletion objectives are also updated
        /// with elapsed time each tick in UpdateNoNaturalResourceDepleted.
        /// </summary>
        private void OnResourceRemoved() {
            foreach ( var pair in naturalResourceDepleted ) {
                pair.Value.NaturalResourceDepleted( pair.Key );
            }

            foreach ( var pair in noNaturalResourceDepleted ) {
                pair.Value.NaturalResourceDepleted( pair.Key );
            }
        }

        /// <summary>
        /// One collected route reaches three collections: plain route-finished objectives without
        /// the route, min-value objectives with it, and goodSold objectives so the route's goods
        /// can count as sales.
        /// </summary>
        private void OnTradeRouteFinished( RouteState route ) {
            foreach ( var pair in tradeRouteFinished ) {
                pair.Value.TradeRouteFinished( pair.Key );
            }

            foreach ( var pair in tradeRouteWithMinValueFinished ) {
                pair.Value.TradeRouteFinished( pair.Key, route );
            }

            foreach ( var pair in goodSold ) {
                pair.Value.TradeRouteFinished( pair.Key, route );
            }
        }

        /// <summary>
        /// The trade town whose standing rose is passed so each objective can check whether that
        /// town is the one it tracks.
        /// </summary>
        private void OnStandingLeveledUp( TradeTownState tradeTown ) {
            foreach ( var pair in tradeTownStandingLeveledUp ) {
                pair.Value.StandingLeveledUp( pair.Key, tradeTown );
            }
        }

        /// <summary>
        /// The assaulted trader is not passed on. Objectives only learn that an assault happened.
        /// </summary>
        private void OnTraderAssaulted( TraderModel trader ) {
            foreach ( var pair in traderAssault ) {
                pair.Value.OnTraderAssaulted( pair.Key );
            }
        }

        /// <summary>
        /// The spawned cyst is not passed on. Only cyst-amount objectives hear of spawns.
        /// </summary>
        private void OnBlightCystSpawned( BlightCyst cyst ) {
            foreach ( var pair in cystsAmount ) {
                pair.Value.OnCystSpawned( pair.Key );
            }
        }

        /// <summary>
        /// Burning a cyst lowers the count seen by amount objectives and also advances removal
        /// objectives.
        /// </summary>
        private void OnBlightCystBurned( BlightCyst cyst ) {
            foreach ( var pair in cystsAmount ) {
                pair.Value.OnCystRemoved( pair.Key );
            }

            foreach ( var pair in cystsRemoved ) {
                pair.Value.OnCystRemoved( pair.Key );
            }
        }

        /// <summary>
        /// Both hostility kinds get the new level at once. Their time-based progress still comes
        /// from UpdateHostility on each tick.
        /// </summary>
        private void OnHostilityLevelChanged( int level ) {
            foreach ( var pair in hostilityForTime ) {
                pair.Value.HostilityChanged( pair.Key, level );
            }

            foreach ( var pair in hostilityBelowForTime ) {
                pair.Value.HostilityChanged( pair.Key, level );
            }
        }

        /// <summary>
        /// The workshop that used water is passed so each objective can filter by workshop.
        /// </summary>
        private void OnWaterUsed( Workshop workshop ) {
            foreach ( var pair in waterUsed ) {
                pair.Value.OnWaterUsed( pair.Key, workshop );
            }
        }

        /// <summary>
        /// Every reputation change is passed whole, so each objective can check the change's source
        /// itself.
        /// </summary>
        private void OnReputationChanged( ReputationChange change ) {
            foreach ( var pair in reputationGainedFromSource ) {
                pair.Value.OnReputationGained( pair.Key, change );
            }
        }

        /// <summary>
        /// The upgraded building is passed to upgraded-building objectives. Plain owning objectives
        /// are not notified of upgrades.
        /// </summary>
        private void OnBuildingUpgraded( UpgradableBuilding building ) {
            foreach ( var pair in upgradedBuildingOwned ) {
                pair.Value.OnBuildingUpgraded( pair.Key, building );
            }
        }

        /// <summary>
        /// UpdateDelta runs first so every update below shares one delta for this tick.
        /// UpdateTimedOrders runs last so the canCount and completed flags reflect the progress
        /// just computed.
        /// </summary>
        private void SlowUpdate() {
            UpdateDelta();

            UpdateRacesResolve();
            UpdateRacesAmount();

            UpdateNeeds();
            UpdateProfessionsAmount();
            UpdateNoNaturalResourceDepleted();
            UpdateHubs();
            UpdateHostility();
            UpdateIngredients();
            UpdateEngines();

            UpdateInTimeOrders();

            UpdateTimedOrders();
        }

        /// <summary>
        /// Example: with lastUpdateTime at 30.0 and GameTime at 30.2, updateDelta becomes 0.2 and
        /// lastUpdateTime becomes 30.2. Two ticks with no change in GameTime give a delta of 0.
        /// </summary>
        private void UpdateDelta() {
            updateDelta = GameTime - lastUpdateTime;
            lastUpdateTime = GameTime;
        }


        /// <summary>
        /// Both race-resolve kinds receive the same elapsed time. The logics decide whether that
        /// time counts toward their objective.
        /// </summary>
        private void UpdateRacesResolve() {
            foreach ( var pair in raceResolves ) {
                pair.Value.Update( pair.Key, updateDelta );
            }

            foreach ( var pair in dynamicRaceResolveForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }

        private void UpdateRacesAmount() {
            foreach ( var pair in raceAmounts ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }


        /// <summary>
        /// Logics updated with updateDelta are the time-based kinds. The others are re-evaluated
        /// with only their objective.
        /// </summary>
        private void UpdateNeeds() {
            foreach ( var pair in needServed ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in needSatisfiedForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }

            foreach ( var pair in needsCategorySatisfiedForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }

            foreach ( var pair in needsCategoryServed ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in starvingVillagersAmount ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in needsNotAllowedForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }

        /// <summary>
        /// Profession counts get no delta. They are re-checked each tick against the current state.
        /// </summary>
        private void UpdateProfessionsAmount() {
            foreach ( var pair in professionAmount ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in professionRaceAmount ) {
                pair.Value.Update( pair.Key );
            }
        }

        /// <summary>
        /// These objectives are both told about depletions as events and given elapsed time here,
        /// so time toward them advances between events.
        /// </summary>
        private void UpdateNoNaturalResourceDepleted() {
            foreach ( var pair in noNaturalResourceDepleted ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }

        /// <summary>
        /// Hub objectives have no event subscription. This poll is their only update.
        /// </summary>
        private void UpdateHubs() {
            foreach ( var pair in hubLeveledUp ) {
                pair.Value.Update( pair.Key );
            }
        }

        /// <summary>
        /// Each tick adds elapsed time to both hostility kinds, and level changes arrive separately
        /// through OnHostilityLevelChanged.
        /// </summary>
        private void UpdateHostility() {
            foreach ( var pair in hostilityForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }

            foreach ( var pair in hostilityBelowForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }

        /// <summary>
        /// Ingredient objectives have no event source here and are advanced only by this poll.
        /// </summary>
        private void UpdateIngredients() {
            foreach ( var pair in ingredientsChanged ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in relicIngredientsChanged ) {
                pair.Value.Update( pair.Key );
            }
        }

        /// <summary>
        /// Amount and connection objectives are re-checked without time. The level-for-time
        /// objectives also receive the elapsed time.
        /// </summary>
        private void UpdateEngines() {
            foreach ( var pair in enginesAmounts ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in enginesConnected ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in enginesLevelForTime ) {
                pair.Value.Update( pair.Key, updateDelta );
            }
        }

        /// <summary>
        /// The in-time glade and relic objectives are polled without a delta. Plain discovery and
        /// relic events do not reach these collections.
        /// </summary>
        private void UpdateInTimeOrders() {
            foreach ( var pair in gladesDiscoveryInTime ) {
                pair.Value.Update( pair.Key );
            }

            foreach ( var pair in relicsResolvedInTime ) {
                pair.Value.Update( pair.Key );
            }
        }

        /// <summary>
        /// The condition parses as not picked, or (no timed objective and already complied),
        /// because &amp;&amp; binds tighter than ||. An unpicked order is skipped. A picked order
        /// with a timed objective is always processed, even after complying. A picked order with no
        /// timed objective is processed until complied becomes true.
        /// </summary>
        private void UpdateTimedOrders() {
            foreach ( OrderState state in monitoredOrders ) {
                if ( !state.picked || !state.anyObjectiveTimed && state.complied ) {
                    continue;
                }
                UpdateTimedOrders( state, Settings.GetOrder( state.model ) );
            }
        }

        /// <summary>
        /// canCount is refreshed before completion, so the completion check reads this tick's
        /// values.
        /// </summary>
        private void UpdateTimedOrders( OrderState state, OrderModel model ) {
            UpdateIfCanCount( state, model );
            UpdateCompletion( state, model );
        }

        /// <summary>
        /// Every objective of the order gets the same flag. Example: with objectives A (timed,
        /// complying), B (timed, not complying) and C (not timed), all three get canCount false.
        /// Once B complies, all three get true.
        /// </summary>
        private void UpdateIfCanCount( OrderState state, OrderModel model ) {
            bool canCount = AreAllTimedObjectivesReadyToCount( state, model );
            foreach ( ObjectiveState objective in state.objectives ) {
                objective.canCount = canCount;
            }
        }

        /// <summary>
        /// An objective counts as completed only if it is complying and every timed objective is
        /// complete. The flag is recomputed every tick, so it can return to false. complied, once
        /// set to true here, is never reset in this class.
        /// </summary>
        private void UpdateCompletion( OrderState state, OrderModel model ) {
            bool completed = AreAllTimedObjectivesCompleted( state, model );
            foreach ( ObjectiveState objective in state.objectives ) {
                objective.completed = objective.complying && completed;
            }
            if ( completed ) {
                state.complied = true;
            }
        }

        /// <summary>
        /// Only timed logics are checked. An order with no timed objective yields true, and then
        /// each objective's completed simply equals its complying.
        /// </summary>
        private bool AreAllTimedObjectivesCompleted( OrderState state, OrderModel model ) {
            for ( int i = 0; i < state.objectives.Length; i++ ) {
                OrderLogic logic = model.GetLogics( state )[ i ];
                if ( logic.Timed && !logic.IsCompleted( state.objectives[ i ] ) ) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Non-timed objectives never block counting, and an order without timed objectives is
        /// always ready.
        /// </summary>
        private bool AreAllTimedObjectivesReadyToCount( OrderState state, OrderModel model ) {
            for ( int i = 0; i < state.objectives.Length; i++ ) {
                if ( model.GetLogics( state )[ i ].Timed && !state.objectives[ i ].complying ) {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Disposes the container that Init received, ending every subscription made here together
        /// with anything else the caller added to it. Calling this before Init finds the field
        /// null.
        /// </summary>
        public void Dispose() { disposables.Dispose(); }


        /// <summary>
        /// One dictionary per logic type, keyed by the objective whose progress the logic records.
        /// Entries are added in MonitorObjective and removed in DropObjective, and both switches
        /// must name the same field for a type.
        /// </summary>
        private readonly Dictionary<ObjectiveState, GoodLogic>
            goods = new Dictionary<ObjectiveState, GoodLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, BuildingConstructionLogic>
            buildingsConstructions = new Dictionary<ObjectiveState, BuildingConstructionLogic>(); // Event based - no timed
        /// <summary>
        /// Time-based kinds such as this one are fed updateDelta from SlowUpdate. Kinds marked
        /// event based are changed only by handlers.
        /// </summary>
        private readonly Dictionary<ObjectiveState, RaceResolveForTimeLogic>
            raceResolves = new Dictionary<ObjectiveState, RaceResolveForTimeLogic>();
        private readonly Dictionary<ObjectiveState, DynamicRaceResolveForTimeLogic>
            dynamicRaceResolveForTime = new Dictionary<ObjectiveState, DynamicRaceResolveForTimeLogic>();
        private readonly Dictionary<ObjectiveState, RaceAmountForTimeLogic>
            raceAmounts = new Dictionary<ObjectiveState, RaceAmountForTimeLogic>();
        private readonly Dictionary<ObjectiveState, NeedSatisfiedForTimeLogic>
            needSatisfiedForTime = new Dictionary<ObjectiveState, NeedSatisfiedForTimeLogic>();
        private readonly Dictionary<ObjectiveState, GladeDiscoveryLogic>
            gladesDiscovery = new Dictionary<ObjectiveState, GladeDiscoveryLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, GladeDiscoveryInTimeLogic>
            gladesDiscoveryInTime = new Dictionary<ObjectiveState, GladeDiscoveryInTimeLogic>();
        private readonly Dictionary<ObjectiveState, BuildingOwningLogic>
            buildingOwning = new Dictionary<ObjectiveState, BuildingOwningLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, NeedServedLogic>
            needServed = new Dictionary<ObjectiveState, NeedServedLogic>();
        private readonly Dictionary<ObjectiveState, NeedsCategoryServed>
            needsCategoryServed = new Dictionary<ObjectiveState, NeedsCategoryServed>();
        private readonly Dictionary<ObjectiveState, NeedsCategorySatisfiedForTimeLogic>
            needsCategorySatisfiedForTime = new Dictionary<ObjectiveState, NeedsCategorySatisfiedForTimeLogic>();
        private readonly Dictionary<ObjectiveState, ProfessionAmountLogic>
            professionAmount = new Dictionary<ObjectiveState, ProfessionAmountLogic>();
        private readonly Dictionary<ObjectiveState, ProfessionRaceAmountLogic>
            professionRaceAmount = new Dictionary<ObjectiveState, ProfessionRaceAmountLogic>();
        private readonly Dictionary<ObjectiveState, RelicResolvedLogic>
            relicsResolve = new Dictionary<ObjectiveState, RelicResolvedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, RelicsResolvedInTimeLogic>
            relicsResolvedInTime = new Dictionary<ObjectiveState, RelicsResolvedInTimeLogic>();
        private readonly Dictionary<ObjectiveState, TraderValueSoldLogic>
            traderValueSold = new Dictionary<ObjectiveState, TraderValueSoldLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, TraderTransactionValueLogic>
            traderTransactionValue = new Dictionary<ObjectiveState, TraderTransactionValueLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, TraderMerchandiseBoughtLogic>
            traderMerchandiseBought = new Dictionary<ObjectiveState, TraderMerchandiseBoughtLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, IngredientChangedLogic>
            ingredientsChanged = new Dictionary<ObjectiveState, IngredientChangedLogic>();
        private readonly Dictionary<ObjectiveState, RelicIngredientChangedLogic>
            relicIngredientsChanged = new Dictionary<ObjectiveState, RelicIngredientChangedLogic>();
        private readonly Dictionary<ObjectiveState, BuildingProductionLogic>
            buildingProduction = new Dictionary<ObjectiveState, BuildingProductionLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, GoodProducedLogic>
            goodProduced = new Dictionary<ObjectiveState, GoodProducedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, GoodSoldLogic>
            goodSold = new Dictionary<ObjectiveState, GoodSoldLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, GoodSacraficedLogic>
            goodSacraficed = new Dictionary<ObjectiveState, GoodSacraficedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, NaturalResourceDepletedLogic>
            naturalResourceDepleted = new Dictionary<ObjectiveState, NaturalResourceDepletedLogic>();
        private readonly Dictionary<ObjectiveState, NoNaturalResourceDepletedForTimeLogic>
            noNaturalResourceDepleted = new Dictionary<ObjectiveState, NoNaturalResourceDepletedForTimeLogic>();
        private readonly Dictionary<ObjectiveState, TradeRouteFinishedLogic>
            tradeRouteFinished = new Dictionary<ObjectiveState, TradeRouteFinishedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, TradeRouteWithMinValueFinishedLogic>
            tradeRouteWithMinValueFinished = new Dictionary<ObjectiveState, TradeRouteWithMinValueFinishedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, TradeTownStandingLeveledUpLogic>
            tradeTownStandingLeveledUp = new Dictionary<ObjectiveState, TradeTownStandingLeveledUpLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, HubLeveledUpLogic>
            hubLeveledUp = new Dictionary<ObjectiveState, HubLeveledUpLogic>();
        private readonly Dictionary<ObjectiveState, HostilityForTimeLogic>
            hostilityForTime = new Dictionary<ObjectiveState, HostilityForTimeLogic>();
        private readonly Dictionary<ObjectiveState, HostilityBelowForTimeLogic>
            hostilityBelowForTime = new Dictionary<ObjectiveState, HostilityBelowForTimeLogic>();
        private readonly Dictionary<ObjectiveState, CystsAmountLogic>
            cystsAmount = new Dictionary<ObjectiveState, CystsAmountLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, CystsRemovedLogic>
            cystsRemoved = new Dictionary<ObjectiveState, CystsRemovedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, TraderAssaultLogic>
            traderAssault = new Dictionary<ObjectiveState, TraderAssaultLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, UpgradedBuildingOwnedLogic>
            upgradedBuildingOwned = new Dictionary<ObjectiveState, UpgradedBuildingOwnedLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, RelicResolvedWithRewardLogic>
            relicResolvedWithReward = new Dictionary<ObjectiveState, RelicResolvedWithRewardLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, StarvingVillagersAmountLogic>
            starvingVillagersAmount = new Dictionary<ObjectiveState, StarvingVillagersAmountLogic>();
        private readonly Dictionary<ObjectiveState, NeedsNotAllowedForTimeLogic>
            needsNotAllowedForTime = new Dictionary<ObjectiveState, NeedsNotAllowedForTimeLogic>();
        private readonly Dictionary<ObjectiveState, DecorationTypeOwningLogic>
            decorationTypeOwning = new Dictionary<ObjectiveState, DecorationTypeOwningLogic>(); // Event based - no timed
        private readonly Dictionary<ObjectiveState, EnginesAmountLogic>
            enginesAmounts = new Dictionary<ObjectiveState, EnginesAmountLogic>();
        private readonly Dictionary<ObjectiveState, EnginesConnectedLogic>
            enginesConnected = new Dictionary<ObjectiveState, EnginesConnectedLogic>();
        private readonly Dictionary<ObjectiveState, EnginesLevelForTimeLogic>
            enginesLevelForTime = new Dictionary<ObjectiveState, EnginesLevelForTimeLogic>();
        private readonly Dictionary<ObjectiveState, WaterUsedLogic>
            waterUsed = new Dictionary<ObjectiveState, WaterUsedLogic>();
        private readonly Dictionary<ObjectiveState, ReputationGainedFromSourceLogic>
            reputationGainedFromSource = new Dictionary<ObjectiveState, ReputationGainedFromSourceLogic>(); // Event based - no timed

        /// <summary>
        /// Orders registered through MonitorOrder, in arrival order. UpdateTimedOrders walks this
        /// list every tick, and DropOrder removes the first matching entry.
        /// </summary>
        private readonly List<OrderState> monitoredOrders = new List<OrderState>();

        /// <summary>
        /// Owned by the caller of Init. Each subscription is added to it, and Dispose disposes it.
        /// </summary>
        private CompositeDisposable disposables;

        /// <summary>
        /// lastUpdateTime holds GameTime as of the previous tick, or of Init before the first one.
        /// updateDelta is the game time between the last two ticks and is read by every update loop
        /// in SlowUpdate.
        /// </summary>
        private float lastUpdateTime, updateDelta;
    }
}
