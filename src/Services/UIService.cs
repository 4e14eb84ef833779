/*
 * Shows and hides four UI camera layers and the main canvas through per-area Lockable locks that
 * record which owner switched them. Each Switch call stores the owner's state, then updates the
 * area from the lock's resulting IsLocked. SwitchUI applies one owner's state to every area and
 * toggles the canvas from the overall lock.
 */
using Rendania.Tooltips;
using UnityEngine;

namespace Rendania.Services
{
    public class UIService : Service, IUIService
    {
        public const string hudLayer = "UI";
        public const string worldUILayer = "WorldUI";
        public const string hudTooltipsLayer = "Tooltips";
        public const string worldTooltipsLayer = "WorldTooltips";

        private readonly Lockable uiLock = new();
        private readonly Lockable hudLock = new();
        private readonly Lockable worldLock = new();
        private readonly Lockable tooltipsLock = new();
        private readonly Lockable worldTooltipsLock = new();
        private static Camera OverlayCamera => BlackboardService.OverlayCamera.Value;

        public void SwitchUI(
            object owner,
            bool isLocked)
        {
            uiLock.SwitchLock(owner, isLocked);
            SwitchHUD(owner, isLocked);
            SwitchWorldUI(owner, isLocked);
            SwitchTooltips(owner, isLocked);
            SwitchWorldTooltips(owner, isLocked);

            var canvas = BlackboardService.MainCanvas.Value;
            // Toggling is skipped when the blackboard holds no canvas.
            canvas?.SetActive(!uiLock.IsLocked());
        }

        public void SwitchHUD(
            object owner,
            bool isLocked)
        {
            hudLock.SwitchLock(owner, isLocked);
            SwitchLayer(hudLayer, hudLock.IsLocked());
        }

        public void SwitchWorldUI(
            object owner,
            bool isLocked)
        {
            worldLock.SwitchLock(owner, isLocked);
            SwitchLayer(worldUILayer, worldLock.IsLocked());
        }

        public void SwitchTooltips(
            object owner,
            bool isLocked)
        {
            tooltipsLock.SwitchLock(owner, isLocked);
            SwitchLayer(hudTooltipsLayer, tooltipsLock.IsLocked());
        }

        public void SwitchWorldTooltips(
            object owner,
            bool isLocked)
        {
            worldTooltipsLock.SwitchLock(owner, isLocked);
            SwitchLayer(worldTooltipsLayer, worldTooltipsLock.IsLocked());
        }

        /// <summary>
        /// Callers pass each lock's IsLocked here: true clears the layer's bit in the overlay
        /// camera's culling mask, so that camera stops drawing it, and false sets the bit so it
        /// draws again. Example: layer index 5 maps to bit 1 &lt;&lt; 5 = 32.
        /// </summary>
        private static void SwitchLayer(
            string name,
            bool isShown)
        {
            if (!isShown)
            {
                OverlayCamera.cullingMask |= 1 << LayerMask.NameToLayer(name);
                return;
            }

            OverlayCamera.cullingMask &= ~(1 << LayerMask.NameToLayer(name));
        }
    }
}
