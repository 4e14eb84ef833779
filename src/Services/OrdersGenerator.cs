/*
 * Produces the order choices for one OrderState. It caches the orders that can be drawn for the
 * state's tier and seeds a Random from the state's seed. It then draws the option count of
 * non-failable picks plus at most one failable timed pick, each with a distinct model. When
 * nothing could be drawn, it falls back to a random active order. Working data lives in fields set
 * per call, so CreatePicksFor runs its steps in order, and CreateRandomOrderFor replaces the same
 * cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Orders;
using UnityEngine.Assertions;

namespace Rendania.Services {
    public class OrdersGenerator : Serviceable {

        private OrderState state;
        private List<OrderModel> possibleOrders;
        private List<OrderPickState> picks;
        private List<string> usedPicks;
        private Random rng;

        public List<OrderPickState> CreatePicksFor(OrderState state) {
            this.state = state;

            CachePossibleOrders();
            PrepareRNG();
            CreatePicks();
            EnsureAnyPick();

            return picks;
        }

        private void PrepareRNG() {
            this.rng = new(state.seed);
        }

        private void CreatePicks() {
            usedPicks = new();
            picks = new();

            // The option count comes from effects applied to the biome's base number of picks. A
            // pick that can't be drawn is dropped, so fewer picks may result.
            for (int i = 0; i < GetOptionsAmount(); i++)
                AddOrder(GenerateNewPick(false));

            for (int i = 0; i < GetTimedPicks(); i++)
                AddOrder(GenerateNewPick(true));
        }

        private void AddOrder(OrderPickState pick) {
            if (pick == null) return;
            picks.Add(pick);
            // Recording the model name stops later draws in the same call from repeating it.
            usedPicks.Add(pick.model);
        }

        private int GetOptionsAmount()
            => Serviceable.EffectsService.GetOrdersOptionsAmount(Serviceable.BiomeService.Orders.picks);

        private int GetTimedPicks() {
            if (!Serviceable.MetaStateService.Perks.timedOrdersEnabled) return 0;
            if (!state.shouldBeFailable) return 0;
            return 1;
        }

        private OrderPickState GenerateNewPick(bool failable) {
            // This shuffle uses the seeded rng, so the pick order is reproducible from
            // the seed.
            possibleOrders.Shuffle(rng);

            for (int i = 0; i < possibleOrders.Count; i++) {
                var order = possibleOrders[i];
                // The start index is drawn before the skip checks, so skipped orders still draw
                // from the generator. Sets are then tried cyclically from it: with three sets and
                // start 2, the order is 2, 0, 1.
                var start = order.logicsSets.RandomIndex(rng);

                if (order.canBeFailed != failable) continue;
                if (usedPicks.Contains(order.Name)) continue;

                for (int j = 0; j < order.logicsSets.Length; j++) {
                    var index = (j + start) % order.logicsSets.Length;
                    var set = order.logicsSets[index];

                    if (!CanPickLogics(set)) continue;

                    return new OrderPickState() {
                        model = order.Name,
                        setIndex = index,
                    };
                }
            }

            Log.Warning($"Can't generate picks for order: diff - {state.difficulty}, tier - {state.tierModel}");
            // Returning null lets AddOrder drop the pick.
            return null;

        }

        private bool CanPickLogics(OrderLogicsSet set) {
            if (!HasFlag(set.difficulty)) return false;
            foreach (var logic in set.logics) {
                if (!logic.CanBePicked()) return false;
            }
            return true;
        }

        /// <summary>
        /// Difficulty is a flag set: a logic set qualifies when it shares any bit with the state's
        /// difficulty.
        /// </summary>
        private bool HasFlag(OrderDifficulty flag)
            => (state.difficulty & flag) != 0;

        private void CachePossibleOrders() {
            possibleOrders = GetUnlockedUniqueOrders(Serviceable.Settings.GetOrderTier(state.tierModel));
        }

        private List<OrderModel> GetUnlockedUniqueOrders(OrderTierModel tier)
            => Serviceable.Settings.orders.Where(o => CanBeDrawn(o, tier)).ToList();

        private bool CanBeDrawn(OrderModel model, OrderTierModel tier) {
            if (!model.isActive) return false;
            if (!model.tiers.Contains(tier)) return false;
            if (!model.IsUnlocked()) return false;
            if (!Serviceable.FitnessService.Fits(model)) return false;
            // Orders already picked in any existing order state are left out, so an active order
            // isn't offered again.
            if (Serviceable.OrdersService.Orders.Any(state => state.picked && state.model == model.Name))
                return false;

            return true;
        }

        private void EnsureAnyPick() {
            // The fallback below bypasses the unlock, fitness and difficulty checks, and its set
            // index doesn't use the seeded generator.
            if (picks.Count != 0) return;

            Log.Error($"Can't generate picks for order: diff - {state.difficulty}, tier - {state.tierModel}. Adding random order.");

            var model = GetRandomActiveOrder();

            picks.Add(new OrderPickState() {
                model = model.Name,
                setIndex = model.logicsSets.RandomIndex()
            });
        }

        private OrderModel GetRandomActiveOrder() {
            var tier = Serviceable.Settings.GetOrderTier(state.tierModel);
            return Serviceable.Settings.orders
                .Where(o => o.isActive && o.tiers.Contains(tier))
                .RandomElement();
        }

        public OrderModel CreateRandomOrderFor(OrderTierModel tier) {
            // Unlike CanBeDrawn, this excludes an order whose model appears in any order state,
            // picked or not. It also overwrites the cached possibleOrders.
            possibleOrders = Serviceable.Settings.orders
                .Where(o => o.isActive && o.tiers.Contains(tier)
                    && !Serviceable.OrdersService.Orders.Any(s => s.model == o.Name))
                .ToList();

            if (DebugModes.Assertions) Assert.IsTrue(possibleOrders.Count > 0, "Can't generate picks for tier " + tier.Name);
            return possibleOrders.RandomElement();
        }
    }
}
