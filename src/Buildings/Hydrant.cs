/*
 * Runs a hydrant building: it binds model and state, registers only with the buildings service,
 * and forwards placement and pick events to its view and panel. Code can also place it directly
 * through Place, which moves it and finishes placing without the interactive flow. Its saved state
 * is registered through RegisterState and unregistered on removal only if it had been placed.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(HydrantView))]
    public class Hydrant : Building
    {
        #region State

        public HydrantState state;
        public HydrantModel model;
        public HydrantView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        protected override bool ShouldShowEntrance => true;

        #endregion

        #region Life

        public void SetUp(HydrantModel model, HydrantState state)
        {
            this.model = model;
            this.state = state;
        }

        public void Restore(HydrantModel model, HydrantState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        public void Place(Vector3 pos)
        {
            // Sets both the transform and the building's stored position before finishing, so
            // placing completes at the new spot.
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

        #endregion

        #region Visuals

        protected override void OnRemoved()
        {
            if (state.placed)
            {
                // State is only registered once placed, so unplaced hydrants skip unregistering.
                GameMB.StateService.Unregister(state);
            }
        }

        protected override void OnPicked()
        {
            UI.HydrantPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        #endregion

        public override bool CanBePicked()
        {
            // Always pickable in destruction mode; otherwise only when the model enables its
            // panel.
            return GameMB.ModeService.BuildingDestructionMode.Value || model.showPanel;
        }

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(view, out view);
        }

        #endregion
    }
}
