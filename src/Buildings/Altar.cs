/*
 * Ties an altar's model asset and saved state to a scene object and routes the base building
 * lifecycle hooks to game services and UI panels. SetUp binds model and state, and Restore does
 * the same before running the base restore path. Picking the altar opens one of two panels,
 * depending on whether it is finished. Finishing an altar, or removing one that is finished, is
 * announced on the blackboard streams.
 */
using Rendania.Buildings.UI;
using Rendania.Buildings.UI.Altars;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(AltarView))]
    public class Altar : Building
    {
        public AltarState state;
        public AltarModel model;
        public AltarView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        public void SetUp(AltarModel model, AltarState state)
        {
            this.model = model;
            this.state = state;
        }

        /// <summary>
        /// SetUp runs first so the overridden BuildingState and BuildingModel properties already
        /// return these objects when RestoreBuilding runs.
        /// </summary>
        public void Restore(AltarModel model, AltarState state)
        {
            SetUp(model, state);
            RestoreBuilding();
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
        /// State is registered with the state service only after placing, so it is unregistered
        /// under the same flag. AltarRemoved fires only for finished altars, mirroring
        /// AltarFinished in OnFinished.
        /// </summary>
        protected override void OnRemoved()
        {
            if (state.placed)
                GameMB.StateService.Unregister(state);

            if (state.finished)
                GameMB.GameBlackboardService.AltarRemoved.OnNext(this);
        }
        
        /// <summary>
        /// An altar that is not finished shows the generic SimplePanel and returns early. Only a
        /// finished altar opens the AltarPanel.
        /// </summary>
        protected override void OnPicked()
        {
            if (!state.finished)
            {
                SimplePanel.Instance.Show(this);
                return;
            }
            
            AltarPanel.Instance.Show(this);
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
            GameMB.GameBlackboardService.AltarFinished.OnNext(this);
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        protected override void OnSlowUpdate()
        {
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
