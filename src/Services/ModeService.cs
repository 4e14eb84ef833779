/*
 * Runs a state machine of view modes. Each input, such as cancel, the race highlight key, button
 * clicks, construction or harvest events, is passed to the current mode, which returns the mode to
 * switch to. On a change, the old mode exits and the new one starts. The service then registers or
 * unregisters itself as backable according to cancellability, and a mode-change event fires.
 * Loading hooks input and starts in idle mode, and OnDestroy unhooks the race-highlight callbacks.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Services.Modes;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;

namespace Rendania.Services
{
    public class ModeService : GameService, IModeService, IBackable
    {
        private readonly ModeEvents events = new();

        /// <summary>
        /// This is null until loading runs. Every input path dereferences it, so none may fire
        /// earlier.
        /// </summary>
        private IViewMode current;

        public IObservable<Unit> OnModeChange => events.onModeChange;
        public IReadOnlyReactiveProperty<bool> Idle => events.idle;
        public IReadOnlyReactiveProperty<bool> FireMode => events.fireMode;
        public IReadOnlyReactiveProperty<bool> RaceMode => events.raceMode;
        public IReadOnlyReactiveProperty<bool> HarvestMode => events.harvestMode;
        public IReadOnlyReactiveProperty<bool> BuildingConstructionMode => events.buildingConstructionMode;
        public IReadOnlyReactiveProperty<bool> BuildingMovingMode => events.buildingMovingMode;
        public IReadOnlyReactiveProperty<bool> BuildingDestructionMode => events.buildingDestructionMode;

        protected override UniTask OnLoading()
        {
            PrepareForInput();
            current = new IdleMode(events);
            current.OnStart();

            return UniTask.CompletedTask;
        }

        private void PrepareForInput()
        {
            // The cancel subscription ends with the destroy disposables. The race-highlight
            // handlers are plain events and are removed by hand in OnDestroy.
            Serviceable.InputService.OnCancel.Subscribe(_ => OnCancel()).AddTo(destroyDisposables);
            Serviceable.InputConfig.RaceHighlight.performed += OnHighlightStarted;
            Serviceable.InputConfig.RaceHighlight.canceled += OnHighlightFinished;
        }

        public override void OnDestroy()
        {
            Serviceable.InputConfig.RaceHighlight.performed -= OnHighlightStarted;
            Serviceable.InputConfig.RaceHighlight.canceled -= OnHighlightFinished;
            base.OnDestroy();
        }

        private void OnHighlightStarted(InputAction.CallbackContext context)
        {
            // While input is locked, the key press and release are dropped and no mode sees them.
            if (Serviceable.InputService.IsLocked()) return;

            AdjustToMode(HandleInput(ModeInput.RaceHighlightKeyDown));
        }

        private void OnHighlightFinished(InputAction.CallbackContext context)
        {
            if (Serviceable.InputService.IsLocked()) return;

            AdjustToMode(HandleInput(ModeInput.RaceHighlightKeyUp));
        }

        /// <summary>
        /// Cancel passes no input-lock check here, unlike the highlight key.
        /// </summary>
        private void OnCancel() => AdjustToMode(HandleInput(ModeInput.Cancel));

        public void RaceButtonClicked() => AdjustToMode(HandleInput(ModeInput.RaceButtonClick));
        public void FireButtonClicked() => AdjustToMode(HandleInput(ModeInput.FireButtonClick));
        public void BuildingPanelShown() => AdjustToMode(HandleInput(ModeInput.BuildingPanelShown));
        public void MoveBuildingButtonClicked() => AdjustToMode(HandleInput(ModeInput.MoveBuildingClicked));
        public void ConstructionStarted() => AdjustToMode(HandleInput(ModeInput.ConstructionStarted));
        public void ConstructionCompleted() => AdjustToMode(HandleInput(ModeInput.ConstructionCompleted));

        public void BuildingDestructionButtonClicked() =>
            AdjustToMode(HandleInput(ModeInput.BuildingDestructionButtonClicked));

        public void ConstructionCategoryClicked() => AdjustToMode(HandleInput(ModeInput.ConstructionCategoryClicked));
        public void MonitorAlertClicked() => AdjustToMode(HandleInput(ModeInput.MonitorAlertClicked));
        public void HarvestSlotSelected() => AdjustToMode(HandleInput(ModeInput.HarvestSlotSelected));
        public void HarvestSlotUnselected() => AdjustToMode(HandleInput(ModeInput.HarvestSlotUnselected));
        public void SleepButtonClicked() => AdjustToMode(HandleInput(ModeInput.SleepButtonClicked));

        /// <summary>
        /// The service is registered as backable only while the current mode can be cancelled,
        /// which the assertion checks. Back then sends the same Cancel input as the cancel action.
        /// </summary>
        public void Back()
        {
            if (DebugModes.Assertions) Assert.IsTrue(current.CanBeCancelled, $"Can't cancel {current.GetType().Name}");
            AdjustToMode(HandleInput(ModeInput.Cancel));
        }

        private IViewMode HandleInput(ModeInput input)
        {
            Log.Info($"[Mode] {current.GetType().Name} will handle {input}");
            return current.HandleInput(input);
        }

        public void AdjustToMode(IViewMode mode)
        {
            // A mode returning itself means no change, so nothing exits, starts or notifies.
            if (mode == current) return;

            Debug.Log($"[Mode] Changing from {current.GetType().Name} to {mode.GetType().Name}");
            // The old mode is kept so RefreshBackStatus can compare cancellability before and
            // after. OnExit runs before the new mode's OnStart, and subscribers hear of the change
            // only after both.
            var old = current;
            current.OnExit();
            current = mode;
            current.OnStart();
            RefreshBackStatus(old);
            events.onModeChange.OnNext(Unit.Default);
        }

        /// <summary>
        /// Registers only on a move from non-cancellable to cancellable and unregisters only on the
        /// reverse. For example, A to B with only B cancellable registers, B to C with both
        /// cancellable does nothing, and C to D with D not cancellable unregisters, so there is
        /// never a second registration.
        /// </summary>
        private void RefreshBackStatus(IViewMode old)
        {
            if (current.CanBeCancelled && !old.CanBeCancelled)
            {
                Serviceable.BackableService.Register(this);
                return;
            }

            if (!current.CanBeCancelled && old.CanBeCancelled) Serviceable.BackableService.Unregister(this);
        }
    }
}
