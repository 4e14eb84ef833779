/*
 * Shows blight overlays while the blight-overlay input action is held. A press fills one overlay
 * per building with active cysts plus the hearth overlay, and a release hides them all. The
 * isActive flag set on press makes LateUpdate redo the whole Show every frame, so positions and
 * numbers follow the camera and game state until release clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Buildings.UI {

    public class BlightOverlaysManager : GameMB {

        [SerializeField] BlightHearthOverlay hearthOverlay;
        [SerializeField] List<BlightOverlay> overlays = new List<BlightOverlay>();
        bool isActive;

        void OnEnable() {
            MB.InputConfig.BlightOverlay.performed += OnHighlightStarted;
            MB.InputConfig.BlightOverlay.canceled += OnHighlightFinished;
        }

        void OnDisable() {
            MB.InputConfig.BlightOverlay.performed -= OnHighlightStarted;
            MB.InputConfig.BlightOverlay.canceled -= OnHighlightFinished;
        }

        void OnHighlightStarted(InputAction.CallbackContext context) {
            // While input is locked the press is ignored and isActive stays false, but the release
            // handler still hides everything.
            if(MB.InputService.IsLocked()) {
                return;
            }
            isActive = true;
            Show();
        }

        void Show() {
            ShowBuildings();
            ShowHearth();
        }

        void ShowBuildings() {

            int index = 0;
            foreach(var building in GameMB.BuildingsService.BuildingsBlights) {

                // Buildings without active cysts get no overlay, and index counts only the ones
                // shown. For example, cyst counts 2, 0, 1 fill overlays 0 and 1, and HideRest
                // starts at 2.
                if(building.GetActiveCysts() > 0) {
                    this.GetOrCreate(overlays, index++).SetUp(building);
                }

            }
            this.HideRest(overlays, index);

        }

        void ShowHearth() {
            hearthOverlay.SetUp(GameMB.BuildingsService.GetMainHearth());

        }

        void OnHighlightFinished(InputAction.CallbackContext context) {
            isActive = false;
            HideBuildings();
            HideHearth();
        }

        void HideBuildings() {

            foreach(var obj in overlays) {
                obj.Hide();
            }

        }

        void HideHearth() {
            hearthOverlay.Hide();
        }

        void LateUpdate() {
            if(isActive) {
                Show();
            }
        }

        void EditorSetUp() {
            this.EnsureComponent(ref hearthOverlay, "HearthOverlay");
            this.EnsureArray(ref overlays);
        }

    }
}
