/*
 * Road building component that ties a RoadModel, RoadState and RoadView together. Registering adds
 * it to the buildings service and places it in the roads service. Unregistering removes it from
 * both and then publishes RoadRemoved. A road can be picked while unfinished, or at any time in
 * destruction mode.
 */
using Rendania.Buildings.UI;
using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Buildings
{
    public class Road : Building
    {
        public RoadState state;

        public RoadModel model;
        public RoadView view;

        public override BuildingState BuildingState => state;

        public override BuildingView BuildingView => view;

        public override BuildingModel BuildingModel => model;

        public void SetUp(RoadModel model, RoadState state)
        {
            this.model = model;
            this.state = state;
        }

        /// <summary>
        /// Used for loaded state. It stores model and state first, because RestoreBuilding works
        /// from them.
        /// </summary>
        public void Restore(RoadModel model, RoadState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        /// <summary>
        /// The position is set on the transform and through SetPosition before manual placing is
        /// finished.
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
            GameMB.RoadsService.PlaceRoad(this);
        }

        /// <summary>
        /// RoadRemoved is raised only after both services have dropped the road.
        /// </summary>
        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
            GameMB.RoadsService.RemoveRoad(this);
            GameMB.GameBlackboardService.RoadRemoved.OnNext(this);
        }

        protected override void OnRemoved()
        {
            GameMB.StateService.Unregister(state);
        }

        protected override void OnFinished()
        {
            GameMB.GameBlackboardService.RoadFinished.OnNext(this);
        }

        protected override void OnPicked()
        {
            SimplePanel.Instance.Show(this);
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

        public bool HasSameRoad(int x, int y)
        {
            return GameMB.RoadsService.HasSameRoad(x, y, this);
        }

        /// <summary>
        /// Finished roads are only pickable in building destruction mode.
        /// </summary>
        public override bool CanBePicked()
        {
            return GameMB.ModeService.BuildingDestructionMode.Value || !state.finished;
        }

        public override bool CanSleep()
        {
            return false;
        }
    }
}
