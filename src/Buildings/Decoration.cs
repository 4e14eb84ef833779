/*
 * Decoration building with no production or workers: it forwards placement events to its view and
 * registers with the buildings and state services. Finishing construction registers it with the
 * decorations service and starts the view's looped sound, and finishing announces it on the
 * blackboard. On removal the state is dropped only if it was placed, and the decorations service
 * and the removal event are involved only if the building is finished.
 */
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(DecorationView))]
    public class Decoration : UpgradableBuilding
    {
        public DecorationState state;
        public DecorationModel model;
        public DecorationView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;


        public void SetUp(DecorationModel model, DecorationState state)
        {
            this.model = model;
            this.state = state;
        }

        public void Restore(DecorationModel model, DecorationState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        /// <summary>
        /// The transform is moved before SetPosition, and placement is completed only after both
        /// are set.
        /// </summary>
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

        protected override void OnRemoved()
        {
            base.OnRemoved();

            if (state.placed)
                GameMB.StateService.Unregister(state);

            // Unregistering from the decorations service happens only when finished, the
            // counterpart to the registration in OnConstructionFinished.
            if (state.finished)
                GameMB.DecorationsService.Unregister(this);

            if (state.finished)
                GameMB.GameBlackboardService.DecorationRemoved.OnNext(this);
        }

        protected override void OnPicked()
        {
            base.OnPicked();
            UI.DecorationPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlacingCanceled()
        {
            view.ShowPlacingCanceled(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced(this);
        }

        protected override void OnMoved()
        {
            view.ShowMoved(this);
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        protected override void OnConstructionFinished()
        {
            GameMB.DecorationsService.Register(this);
            view.ShowCompleted();
        }

        protected override void OnFinished()
        {
            GameMB.GameBlackboardService.DecorationFinished.OnNext(this);
        }


        public override bool CanBePicked()
        {
            // Any decoration can be picked in destruction mode; otherwise only those whose model
            // asks for a panel.
            return GameMB.ModeService.BuildingDestructionMode.Value || model.showPanel;
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(view, out view);
        }
    }
}
