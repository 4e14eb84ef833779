/*
 * Shows an overlay on each workshop with rainpunk while the rainpunk input action is held. A press
 * sets isActive only if input is unlocked and meta perks enable rainpunk. LateUpdate then rebuilds
 * the overlays every frame until release clears isActive and hides them all. The input handlers
 * are bound in OnEnable and unbound in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Buildings.UI
{
    public class RainpunkOverlaysManager : GameMB
    {
        [SerializeField] List<BuildingRainpunkOverlay> overlays = new();
        bool isActive;

        void OnEnable()
        {
            MB.InputConfig.RainpunkOverlay.performed += OnHighlightStarted;
            MB.InputConfig.RainpunkOverlay.canceled += OnHighlightFinished;
        }


        void OnDisable()
        {
            MB.InputConfig.RainpunkOverlay.performed -= OnHighlightStarted;
            MB.InputConfig.RainpunkOverlay.canceled -= OnHighlightFinished;
        }

        void OnHighlightStarted(InputAction.CallbackContext context)
        {
            if (MB.InputService.IsLocked()) return;
            // Ignores a repeated performed event while the overlays are already showing.
            if (isActive) return;
            if (!MB.MetaPerksService.IsRainpunkEnabled()) return;

            isActive = true;
            Show();
        }

        void Show() => ShowActive();

        void ShowActive()
        {
            var i = 0;
            // Overlays are handed out in workshop order each frame, so one overlay may follow
            // different workshops over time. Workshops without rainpunk take no index.
            foreach (var w in GameMB.BuildingsService.Workshops.Values)
            {
                if (!w.HasRainpunk()) continue;
                GetOrCreate(overlays, i++).SetUp(w);
            }

            HideRest(overlays, i);
        }

        void OnHighlightFinished(InputAction.CallbackContext context)
        {
            if (!isActive) return;

            isActive = false;
            HideWorkshops();
        }

        void HideWorkshops()
        {
            foreach (var overlay in overlays)
            {
                overlay.Hide();
            }
        }

        void LateUpdate()
        {
            if (isActive) Show();
        }

        void EditorSetUp()
        {
            EnsureArray(overlays, out overlays);
        }
    }
}
