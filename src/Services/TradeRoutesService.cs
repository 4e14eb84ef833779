/*
 * Owns the player's trade towns and routes. On first load it creates town state from the embark
 * conditions, and it has TradeRoutesGenerator fill offers then and again each season. Accepting an
 * offer takes its goods and fuel out of main storage and starts a route whose progress advances
 * every frame. A finished route is collected, automatically when the preference is on, which pays
 * the price and raises the town's standing. Towns can also buy extra offers, and the Subject
 * streams publish collections, acceptances, extensions and standing level-ups.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class TradeRoutesService : GameService, ITradeRoutesService
    {
        public Subject<RouteState> OnRouteCollected { get; }
            = new();
        public Subject<TownOfferState> OnOfferAccepted { get; }
            = new();
        public Subject<TradeTownState> OnOfferExtended { get; }
            = new();
        public Subject<TradeTownState> OnStandingLeveledUp { get; }
            = new();

        readonly TradeRoutesGenerator generator = new();

        List<TradeTownState> TradeTowns => StateService.Trade.tradeTowns;
        List<RouteState> Routes => StateService.Trade.routes;
        TradeRoutesConfig Config => Settings.tradeRoutesConfig;

        protected override IService[] GetDependencies()
        {
            return new IService[]
            {
                StateService
            };
        }

        protected override UniTask OnLoading()
        {
            // EnsureState runs before the subscriptions, so towns exist before Update or a season
            // change can touch them.
            EnsureState();
            RXService
                .EveryUpdate()
                .Subscribe(_ => Update())
                .AddTo(destroyDisposables);
            CalendarService
                .OnSeasonChanged
                .Subscribe(_ => RegenerateOffers())
                .AddTo(destroyDisposables);
            GameBlackboardService
                .TradeRoutesPopupClosed
                .Subscribe(_ => ResetUnseenCompletedTradeRoutes())
                .AddTo(destroyDisposables);
            return base.OnLoading();
        }

        void EnsureState()
        {
            // Towns already present in saved state are kept; only a null list triggers creation
            // and a first round of offers.
            if (TradeTowns != null)
            {
                return;
            }

            // CreateState must come first because the generator reads the towns from
            // StateService.Trade.
            CreateState();
            RegenerateOffers();
        }

        void CreateState() => StateService.Trade.tradeTowns = StateService
            .Conditions
            .tradeTowns
            .Select(CreateTradeRoutes)
            .ToList();

        void RegenerateOffers() => generator.RegenerateOffers();

        /// <summary>
        /// A new town starts at standing 0, so its first threshold comes from the first standing
        /// level.
        /// </summary>
        TradeTownState CreateTradeRoutes(TradeTownEmbarkState embarkState) => new()
        {
            townName = embarkState.townName,
            hasStaticName = embarkState.hasStaticName,
            biome = embarkState.biome,
            distance = embarkState.distance,
            standingLevel = 0,
            faction = embarkState.faction,
            valueForLevelUp = Config.standingLevels[0].valueToAdvance,
        };

        void Update()
        {
            UpdateActiveRoutes();
        }

        void UpdateActiveRoutes()
        {
            // While trade routes are blocked no route advances, but routes that have already
            // finished can still be collected by the loop below.
            foreach (var route in Routes)
            {
                if (!EffectsService.AreTradeRoutesBlocked())
                {
                    UpdateRoute(route);
                }
            }

            // Runs backwards because Collect removes the route from Routes, and a forward loop
            // would then skip the next item.
            for (int i = Routes.Count - 1; i >= 0; i--)
            {
                if (CanCollect(Routes[i]) && IsAutoCollectEnabled())
                {
                    Collect(Routes[i]);
                }
            }
        }

        void UpdateRoute(RouteState route)
        {
            if (route.progress >= 1f)
            {
                return;
            }

            // Progress runs from 0 to 1, gaining delta time divided by travel time, scaled by the
            // speed effect. Example: travel time 100, delta 0.5 and speed 2 give +0.01 per update.
            float mod = 1f / route.travelTime;
            route.progress = Mathf.Clamp01(
                route.progress + GameTimeService.DeltaTime * mod * EffectsService.GetTradeRoutesSpeed());
        }

        /// <summary>
        /// The Contains check fails for a route that was already removed, so it cannot be paid out
        /// twice.
        /// </summary>
        public bool CanCollect(RouteState route) => route.progress >= 1f && Routes.Contains(route);

        bool IsAutoCollectEnabled() => StateService.Prefs.autoCollectTradeRoutes;

        public void Collect(RouteState state)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanCollect(state));
            }

            // Pays the price, drops the route, then credits standing to the town found by name.
            // Routes count as unseen only when collected automatically, and that counter is reset
            // when the trade routes popup closes.
            Log.Info($"[TR] Collect route to {state.townName} with {state.price} as payment");
            StorageService.Main.Store(state.price);
            Routes.Remove(state);
            UpdateStanding(GetTownFor(state), state);
            TradeService.TradeRouteCompleted(state.good, state.price);
            StatsService.TradeRouteCollected(state);

            if (IsAutoCollectEnabled())
            {
                StateService.Trade.unseenCompletedTradeRoutes++;
            }

            OnRouteCollected.OnNext(state);
        }

        void UpdateStanding(TradeTownState town, RouteState state)
        {
            town.currentStandingValue += state.price.amount;
            CheckForLevelUp(town);
        }

        void CheckForLevelUp(TradeTownState town)
        {
            if (town.isMaxStanding)
            {
                return;
            }

            if (town.currentStandingValue >= town.valueForLevelUp)
            {
                LevelUp(town);
            }
        }

        void LevelUp(TradeTownState town)
        {
            // The surplus carries over and CheckForLevelUp runs again, so one payment can climb
            // several levels. Example: thresholds 50 then 40 and a standing value of 120 leave 70
            // after the first level-up and 30 after the second. At the last level index,
            // isMaxStanding stops further checks and valueForLevelUp stays unchanged.
            town.standingLevel++;
            town.currentStandingValue -= town.valueForLevelUp;
            town.isMaxStanding = town.standingLevel >= Config.standingLevels.Length - 1;

            if (!town.isMaxStanding)
            {
                town.valueForLevelUp = Config.standingLevels[town.standingLevel].valueToAdvance;
            }

            OnStandingLeveledUp.OnNext(town);
            CheckForLevelUp(town);
        }

        public void AcceptOffer(TownOfferState state)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanAccept(state));
            }

            // Marked accepted first so CanAccept rejects this offer from now on. The route is
            // built from the same full good, fuel, price and travel time values.
            state.accpeted = true;
            StorageService.Main.Remove(GetFullGood(state));
            StorageService.Main.Remove(GetFullFuel(state));
            Routes.Add(CreateNewRoute(state));
            StatsService.TradeRouteStarted();
            OnOfferAccepted.OnNext(state);
        }

        RouteState CreateNewRoute(TownOfferState offer) => new()
        {
            good = GetFullGood(offer),
            fuel = GetFullFuel(offer),
            townName = offer.townName,
            hasStaticName = offer.hasStaticName,
            startTime = GameTime,
            price = GetFullPrice(offer),
            travelTime = GetFullTravelTime(offer),
        };

        public bool CanAccept(TownOfferState state) => !state.accpeted
                                                       && HaveEnoughGoodsFor(state)
                                                       && HaveEnoughFuelFor(state)
                                                       && !HasReachedLimit();

        public bool CanAcceptAnyAmount(TownOfferState state) => !state.accpeted && HaveEnoughGoodsFor(state) &&
                                                                HaveEnoughFuelFor(state) && !HasReachedLimit();

        public bool HaveEnoughGoodsFor(TownOfferState state) => StorageService.Main.IsAvailable(GetFullGood(state));

        public bool HaveEnoughFuelFor(TownOfferState state) => StorageService.Main.IsAvailable(GetFullFuel(state));

        public bool HaveEnoughFuelFor(TownOfferState state, int amount) =>
            StorageService.Main.IsAvailable(GetFullFuel(state, amount));

        public bool HasReachedLimit() => GetSlotsLeft() <= 0;

        /// <summary>
        /// Finished but uncollected routes still count here, so they keep occupying slots.
        /// </summary>
        public int GetSlotsLeft() => EffectsService.GetTradeRoutesAmount() - Routes.Count;

        TradeTownState GetTownFor(RouteState route) => TradeTowns.Find(t => t.townName == route.townName);

        public Good GetOfferExtendingPrice(TradeTownState state)
            => new(Config.extendingPrice.Name, GetExtendingPriceAmount(state));

        /// <summary>
        /// Example: base 10, increase 5 and 2 bonus routes cost 20.
        /// </summary>
        int GetExtendingPriceAmount(TradeTownState state)
            => Config.extendingPrice.amount + Config.extendingPriceIncrease * state.bonusRoutes;

        public bool ReachedMaxOffers(TradeTownState state) => state.bonusRoutes >= Config.offersToExtended;

        public void ExtendOffer(TradeTownState state)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanExtendOffer(state));
            }

            StorageService.Main.Remove(GetOfferExtendingPrice(state));
            ExtendOfferExtra(state);
        }

        /// <summary>
        /// Takes no price, unlike ExtendOffer. bonusRoutes is raised before generating because
        /// GetOffersAmount reads it. When the town already offers all its wanted goods, no new
        /// offer appears, but the event still fires.
        /// </summary>
        public void ExtendOfferExtra(TradeTownState state)
        {
            Assert.IsFalse(DebugModes.Assertions && ReachedMaxOffers(state));

            state.bonusRoutes++;
            generator.GenerateMissingOffersFor(state);
            OnOfferExtended.OnNext(state);
        }

        public bool CanExtendOffer(TradeTownState state) =>
            !ReachedMaxOffers(state) && StorageService.Main.IsAvailable(GetOfferExtendingPrice(state));

        public string GetStandingLabelFor(TradeTownState state) => Config.standingLevels[state.standingLevel].label.Text;

        /// <summary>
        /// Per-unit good, price and fuel are multiplied by state.amount, and price and fuel first
        /// pass through the trade route effects.
        /// </summary>
        public Good GetFullGood(TownOfferState state) => state.good * state.amount;

        public Good GetFullPrice(TownOfferState state) => GetFullPrice(state, state.amount);

        public Good GetFullPrice(TownOfferState state, int amount)
        {
            return EffectsService.GetTradeRoutesRewards(new Good(Settings.tradeCurrency.Name, state.price)) * amount;
        }

        public Good GetFullFuel(TownOfferState state) => GetFullFuel(state, state.amount);

        public Good GetFullFuel(TownOfferState state, int amount)
        {
            return EffectsService.GetTradeRoutesFuel(new Good(Config.fuel.Name, state.fuel)) * amount;
        }

        public float GetFullTravelTime(TownOfferState state)
            => state.travelTime * (1f + (state.amount - 1) * Config.offerAmountToTravelTimeRatio);

        public int CountRoutesToCollect() => Routes.Count(CanCollect);

        public int CountMaxRoutesToStart()
        {
            if (HasReachedLimit())
            {
                return 0;
            }

            // Limited both by free slots and by how many offers across all towns can be accepted
            // right now.
            return Mathf.Min(
                GetSlotsLeft(),
                TradeTowns.Sum(t => t.offers.Count(CanAcceptAnyAmount))
            );
        }

        void ResetUnseenCompletedTradeRoutes()
        {
            StateService.Trade.unseenCompletedTradeRoutes = 0;
        }

        public int CountUnseenCompletedTradeRoutes() => StateService.Trade.unseenCompletedTradeRoutes;
        /// <summary>
        /// Routes that are done but not yet collected are left out.
        /// </summary>
        public int CountActiveRoutes() => Routes.Count - CountRoutesToCollect();

        public bool IsTradeRoutesContentFitting()
            => !EffectsService.AreTradeRoutesBlocked()
               && MetaPerksService.AreTradeRoutesEnabled()
               && StateService.Trade.tradeTowns.Count > 0;
    }
}
