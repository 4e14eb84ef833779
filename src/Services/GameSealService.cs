/*
 * Completes one part of a seal kit. The chosen order of the kit is completed, the other offered
 * orders are cancelled, the chosen index is recorded and the kit reward is applied. Then
 * OnKitCompleted fires and, unless the seal is finished, the orders of the next uncompleted kit
 * are announced on the blackboard. A seal counts as finished when the last kit of the first seal
 * state has a completedIndex of zero or more.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Orders;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class GameSealService : GameService, IGameSealService
    {
        public Subject<SealKitState> OnKitCompleted { get; } = new();

        public void CompletePart(SealKitState state, SealKitModel model, int index)
        {
            CompleteOrder(state, index);
            MarkAsCompleted(state, index);
            GrantReward(model);
            DispatchCompletedEvent(state);
            MonitorNextOrders();
        }

        private void MonitorNextOrders()
        {
            // Once the final kit is done there is no next kit to announce.
            if (IsSealCompleted())
            {
                return;
            }

            // Reads the first seal building and announces every order of its first uncompleted kit
            // as a started external order.
            foreach (var order in Serviceable.BuildingsService.Seals.Values.First().GetFirstUncompletedKit().orders)
            {
                Serviceable.GameBlackboardService.OnExternalOrderStarted.OnNext(order);
            }
        }

        private void CompleteOrder(SealKitState state, int index)
        {
            // The chosen order is completed with its model looked up from settings. The loop then
            // cancels every other non-null order slot.
            Serviceable.OrdersService.CompleteExternalOrder(state.orders[index], Serviceable.Settings.GetOrder(state.orders[index].model));
            for (int i = 0; i < state.orders.Length; i++)
            {
                if (state.orders[i] == null)
                {
                    continue;
                }

                if (i != index)
                {
                    Serviceable.OrdersService.CancelExternalOrder(state.orders[i]);
                }
            }
        }

        private void MarkAsCompleted(SealKitState state, int index) =>
            state.completedIndex = index;

        private void GrantReward(SealKitModel model) =>
            model.reward.Apply(EffectContextType.None);

        private void DispatchCompletedEvent(SealKitState state) =>
            OnKitCompleted.OnNext(state);

        public bool IsSealCompleted()
        {
            // With no seal state at all, the seal counts as not completed.
            if (Serviceable.StateService.Buildings.seals.Count == 0)
            {
                return false;
            }

            var state = Serviceable.StateService.Buildings.seals.First();
            return state.kits.Last().completedIndex >= 0;
        }

        public bool IsSealedBiome() =>
            Serviceable.Settings.worldConfig.sealedBiome == Serviceable.Biome;

        public WorldSealModel GetCurrentWorldSeal()
        {
            // A debug seal set in the build takes precedence over the seal near the current world
            // field.
            if (Serviceable.Build.debugSeal != null)
            {
                return Serviceable.Build.debugSeal;
            }

            return Serviceable.WorldStateService.GetNearbySeal(Serviceable.MetaStateService.GameConditions.worldField);
        }

        public Vector2Int GetSealField() =>
            Serviceable.StateService.World.sealField;
    }
}
