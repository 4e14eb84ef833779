/*
 * Base for drag-to-build requests. Update watches the pick mouse button on the world. The first
 * press sets up the planner. A release after that reads the covered positions, passes them to the
 * subclass's Spawn, calls onFinished, and cancels the planner. SetUp and Dispose frame the request
 * with the OnStart and OnCancel hooks, and Dispose also cancels the planner.
 */
using Rendania.Buildings;
using Rendania.Services;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public abstract class GroupRequest : Serviceable, IBuildingRequest
    {
        private readonly Action onFinished;
        private readonly IConstructionPlanner planner;
        /// <summary>
        /// Set by the first world press; the release branch runs only once this is true.
        /// </summary>
        private bool started;

        public abstract BuildingModel Model { get; }

        public GroupRequest(IConstructionPlanner planner, Action onFinished)
        {
            this.planner = planner;
            this.onFinished = onFinished;
        }

        public void SetUp()
        {
            OnStart();
        }

        public void Dispose()
        {
            OnCancel();
            planner.Cancel();
        }

        public void Update()
        {
            if (!started && InputService.IsWorldMouseDown(ClientPrefsService.PickMouseButton.Value))
            {
                started = true;
                planner.SetUp();
                // Returning here keeps a press and a release from being handled in the same frame.
                return;
            }
            if (started && InputService.IsWorldMouseUp(ClientPrefsService.PickMouseButton.Value))
            {
                // Positions are read from the planner before Cancel is called on it.
                Construct(planner.GetPositions());
                planner.Cancel();
                return;
            }
        }

        private void Construct(List<Vector2Int> positions)
        {
            Spawn(positions);
            // onFinished runs after Spawn, so the callback sees the built objects already placed.
            onFinished();
        }

        public string GetConstructionText()
        {
            return GetText("GameUI_LowerHUD_Texts_Drag", InputService.GetLMBText());
        }

        protected abstract void Spawn(List<Vector2Int> position);
        protected virtual void OnStart() { }
        protected virtual void OnCancel() { }
    }
}
