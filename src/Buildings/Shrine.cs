/*
 * A placeable building with its own model, state and view, whose effect groups carry charges that
 * UseEffect spends. SetUp only stores the model and state, Restore adds the base restore step, and
 * Place sets the position and finishes manual placing. State is registered with the state service
 * through RegisterState, and on removal it is unregistered only if it was placed. Picking opens
 * the shrine panel, and the plan overlay is shown while placing and hidden once placed.
 */
using Rendania.Buildings.UI.Shrines;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(ShrineView))]
    public class Shrine : Building
    {
        public ShrineState state;
        public ShrineModel model;
        public ShrineView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        public void SetUp(ShrineModel model, ShrineState state)
        {
            this.model = model;
            this.state = state;
        }

        public void Restore(ShrineModel model, ShrineState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        public void Place(Vector3 pos)
        {
            // Sets both the transform and the building's own stored position before finishing
            // placement.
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
            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        protected override void OnPicked()
        {
            ShrinePanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void OnFinished() { }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        protected override void OnSlowUpdate() { }

        public void UseEffect(ShrineEffectsState state, ShrineEffectsModel model, int index)
        {
            // The state and model parameters shadow the fields. The passed state loses one charge,
            // and effect index is applied in a building context with this shrine's id.
            state.chargesLeft--;
            model.effects[index].Apply(Model.Effects.EffectContextType.Building, Id);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(out view);
        }
    }
}
