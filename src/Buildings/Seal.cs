/*
 * Seal building whose state holds one SealKitState per kit level in the model. Each kit state
 * holds orders built from the parts that pass FitnessService. After construction completes, orders
 * are created and the view is set up; Restore sets up the view from saved state. Each time
 * GameSealService reports a completed kit, the kit views refresh. A kit is complete once its
 * completedIndex is non-negative. The seal is complete when no kit is left incomplete, and after
 * that it can no longer be picked.
 */
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Buildings.UI.Seals;
using Rendania.Model;
using Rendania.Model.Orders;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(SealView))]
    public class Seal : Building
    {
        public SealState state;

        public SealModel model;
        public SealView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        /// <summary>
        /// The subscription made in PrepareForEvents is tied to this object's lifetime through
        /// AddTo.
        /// </summary>
        public void SetUp(SealModel model, SealState state)
        {
            this.model = model;
            this.state = state;
            PrepareForEvents();
        }

        void ShowKits()
        {
            view.ShowKits(this);
        }

        void PrepareForEvents()
        {
            GameMB.GameSealService
                  .OnKitCompleted
                  .Subscribe(_ => ShowKits())
                  .AddTo(this);
        }

        public void Restore(SealModel model, SealState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            SetUpView();
        }

        /// <summary>
        /// Kit and order state are created before the view reads state.kits.
        /// </summary>
        protected override void OnMakingCompleted()
        {
            SetUpOrderState();
            SetUpView();
        }

        void SetUpView()
        {
            view.SetUp(this);
            view.ShowCompleted(IsSealCompleted());
            ShowKits();
        }

        public void Place(Vector3 pos)
        {
            transform.position = pos;
            SetPosition(pos);
            ManualPlacingFinished();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        /// <summary>
        /// State is unregistered only if the seal was placed.
        /// </summary>
        protected override void OnRemoved()
        {
            if (state.placed)
                GameMB.StateService.Unregister(state);
        }

        public override bool CanBePicked()
        {
            return !IsSealCompleted();
        }

        /// <summary>
        /// An unfinished seal shows the generic panel, and a finished one shows the seal panel.
        /// </summary>
        protected override void OnPicked()
        {
            if (!state.finished)
                SimplePanel.Instance.Show(this);
            else
                SealPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void OnFinished()
        {

        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        /// <summary>
        /// Returns early if kits already exist, so orders are built only once. A null entry in
        /// kitsLevels leaves a null slot. Only the orders of the first incomplete kit are
        /// announced.
        /// </summary>
        void SetUpOrderState()
        {
            if (state.kits != null)
                return;
            state.kits = new SealKitState[model.kitsLevels.Length];
            for (int i = 0; i < model.kitsLevels.Length; i++)
                if (model.kitsLevels[i] != null)
                    state.kits[i] = CreateKitState(model.kitsLevels[i]);

            foreach (var order in GetFirstUncompletedKit().orders)
                if (order != null)
                    MonitorOrder(order);
        }

        /// <summary>
        /// Announcing OnExternalOrderStarted is deferred until the game is ready.
        /// </summary>
        void MonitorOrder(OrderState order)
        {
            CallWhenGameReady(() =>
            {
                GameMB.GameBlackboardService.OnExternalOrderStarted.OnNext(order);
            });
        }

        /// <summary>
        /// Parts whose order fails the fitness check are dropped, so orders can be shorter than
        /// parts. completedIndex starts at -1.
        /// </summary>
        SealKitState CreateKitState(SealKitModel kitLevel)
        {
            return new SealKitState
            {
                orders = kitLevel.parts
                                 .Where(p => GameMB.FitnessService.Fits(p.order))
                                 .Select(CreateOrder)
                                 .ToArray()
            };
        }

        /// <summary>
        /// Creates the order with a null first argument, the current game time and the seal
        /// analytics type, then marks it started.
        /// </summary>
        OrderState CreateOrder(SealPartModel part)
        {
            var fullOrder = GameMB.OrdersService
                                  .CreateFullOrder(null, part.order, GameMB.GameTime, MB.Settings.ordersConfig.analyticsTypeSeal);
            fullOrder.started = true;
            return fullOrder;
        }

        /// <summary>
        /// Returns null when every kit is complete.
        /// </summary>
        public SealKitState GetFirstUncompletedKit()
        {
            return state.kits.FirstOrDefault(k => !IsKitCompleted(k));
        }

        public SealKitModel GetFirstUncompletedKitModel()
        {
            return GetModelFor(GetFirstUncompletedKit());
        }

        /// <summary>
        /// No incomplete kit left means complete. For kits with completedIndex 0, 2 and -1, the
        /// third is incomplete, so this returns false.
        /// </summary>
        public bool IsSealCompleted()
        {
            return state.kits.LastOrDefault(k => !IsKitCompleted(k)) == null;
        }

        public bool IsKitCompleted(SealKitState kitState)
        {
            return kitState.completedIndex >= 0;
        }

        /// <summary>
        /// completedIndex indexes the kit model's parts array.
        /// </summary>
        public SealPartModel GetCompletedPartFor(SealKitState kitState)
        {
            if (!IsKitCompleted(kitState))
                return null;
            return GetModelFor(kitState).parts[kitState.completedIndex];
        }

        /// <summary>
        /// Finds the kit's position in state.kits and returns kitsLevels at that same position, so
        /// both arrays must line up.
        /// </summary>
        public SealKitModel GetModelFor(SealKitState kitState)
        {
            return model.kitsLevels[System.Array.IndexOf(state.kits, kitState)];
        }

        public void ShowClosing()
        {
            view.ShowClosing(this);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(view, out view);
        }
    }
}
