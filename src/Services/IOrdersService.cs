/*
 * Runs the order lifecycle. Streams fire on start, pick, completion, tracking change and failure,
 * next to the list of order states. There are complete and cancel calls, pick records, tracking
 * switches, counts and readiness checks.
 */
using Rendania.Model.Orders;
using System;
using System.Collections.Generic;

namespace Rendania.Services
{
    public interface IOrdersService : IGameService, IService
    {
        IObservable<OrderState> OnOrderStarted { get; }
        IObservable<OrderState> OnOrderPicked { get; }
        IObservable<OrderState> OnOrderCompleted { get; }
        IObservable<OrderState> OnOrderTrackingChanged { get; }
        IObservable<OrderState> OnOrderFailed { get; }

        List<OrderState> Orders { get; } 

        /// <summary>
        /// Completing an order needs both its state and its model. External orders have their own
        /// complete and cancel paths.
        /// </summary>
        void CompleteOrder(OrderState state, OrderModel model);
        void CompleteExternalOrder(OrderState state, OrderModel model);
        void CancelExternalOrder(OrderState state);
        bool CanComplete(OrderState state, OrderModel model);
        bool WasAnyOrderStarted();
        bool IsAnyOrderUnseen();
        bool IsAnyOrderReadyToComplete();
        bool IsAnyTimedOrderReadyToComplete();
        void SwitchOrderTracking(OrderState order, bool shouldTrack);
        int CountCompletedOrders();
        int CountSuccessfullyCompletedOrders();
        bool AreOrdersBlocked();
        /// <summary>
        /// Pick options are addressed by int index.
        /// </summary>
        bool CanPickOption(int index);
        bool WasPicked(OrderState order);
        /// <summary>
        /// OrderPicked stores a pick for an order, and GetPicksFor returns that order's pick list.
        /// </summary>
        void OrderPicked(OrderState order, OrderPickState pick);
        List<OrderPickState> GetPicksFor(OrderState order);
        OrderState GetCurrentlyPickedOrder();
        /// <summary>
        /// Builds an order state from a tier name, a model, an activation time and an analytics
        /// type; set defaults to 0.
        /// </summary>
        OrderState CreateFullOrder(string tier, OrderModel model, float activeFrom, string analyticsType, int set = 0);
        void RemoveEtherealOptions();
    }
}
