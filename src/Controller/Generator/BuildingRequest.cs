/*
 * Creates one building from the model and hands it to the building's own interactive placement.
 * Once placement completes, it finalizes the building and calls the finish callback. SetUp starts
 * that asynchronous sequence without waiting for it. The building is held in a field only while
 * placement is running, so Dispose can reach a building that has not finished placing.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Services;
using System;

namespace Rendania.Controller.Generator
{
    public class BuildingRequest : Serviceable, IBuildingRequest
    {
        private readonly BuildingModel model;
        private readonly Action onFinished;

        public BuildingModel Model => model;

        /// <summary>
        /// Set at the start of PlaceBuilding and cleared once placement completes; Dispose reads it
        /// to decide what to remove.
        /// </summary>
        private Building currentBuilding;

        public BuildingRequest(BuildingModel model, Action onFinished)
        {
            this.model = model;
            this.onFinished = onFinished;
        }

        public void SetUp()
        {
            // Forget starts the UniTaskVoid without awaiting it, so SetUp returns at once while
            // placement continues over later frames.
            PlaceBuilding(CreateBuilding(model)).Forget();
        }

        private Building CreateBuilding(BuildingModel model)
        {
            return new BuildingCreator().CreateBuilding(model, default);
        }

        private async UniTaskVoid PlaceBuilding(Building building)
        {
            // Tracking the building before the await lets a Dispose during placement remove it.
            this.currentBuilding = building;
            await building.StartPlacing();
            building.ManualPlacingFinished();
            // Cleared before onFinished, so a Dispose after this point leaves the placed building
            // in the world.
            this.currentBuilding = null;
            onFinished();
        }

        /// <summary>
        /// No per-frame work, because the awaited StartPlacing drives the request.
        /// </summary>
        public void Update() { }

        /// <summary>
        /// Removes whatever building is tracked, which excludes one that has already been placed.
        /// Calling this twice is harmless.
        /// </summary>
        public void Dispose()
        {
            currentBuilding?.Remove(false);
            currentBuilding = null;
        }

        public string GetConstructionText()
        {
            // Fills the localized rotate hint with the display string of whatever control is bound
            // to BuildingRotation.
            return GetText("GameUI_LowerHUD_Texts_Rotate", InputService.GetControlDisplayString(InputConfig.BuildingRotation));
        }
    }
}
