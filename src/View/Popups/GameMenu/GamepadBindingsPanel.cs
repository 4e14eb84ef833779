/*
 * Lists gamepad controls as label/value rows each time the panel is enabled. The counter is reset
 * first. Each SetUpSlot call then takes the next row from the slots list by position through
 * GetOrCreate and fills it, so rows appear in the order of the calls in SetUpSlots. Virtual UI
 * actions get a text key as their label, and the other actions use the input service's shortcut
 * label. Both kinds show the action's bindings name as the value.
 */
using System.Collections.Generic;
using TMPro;
using Rendania.View.Cam.CameraControllers;
using Rendania.MVC;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.View.Popups.GameMenu
{
    public class GamepadBindingsPanel : MB
    {
        [SerializeField] List<LabelValueSlot> slots;
        
        /// <summary>
        /// Position of the next row to fill. After SetUpSlots it equals the number of rows used.
        /// </summary>
        int usedSlots;

        void OnEnable()
        {
            // Without this reset, a second enable would start filling after the rows used on the
            // previous enable instead of from the first row.
            ResetCounter();
            SetUpSlots();
        }

        void ResetCounter()
        {
            usedSlots = 0;
        }

        /// <summary>
        /// The virtual pointer, camera and zoom actions are labelled from explicit text keys, and
        /// all the others through GetShortcutLabel.
        /// </summary>
        void SetUpSlots()
        {
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_LMB"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualLMB));
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_RMB"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualRMB));
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_MMB"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualMMB));
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_PointerControl"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualStick));
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_CameraControl"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualCameraStick));
            SetUpSlot(MB.InputConfig.CameraRotateLeft);
            SetUpSlot(MB.InputConfig.CameraRotateRight);
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_ZoomIn"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualZoomIn));
            SetUpSlot(GetText("MenuUI_Options_GamepadBindingsTab_ZoomOut"), MB.InputService.GetBindingsName(MB.InputService.Config.UI.VirtualZoomOut));
            SetUpSlot(MB.InputConfig.CameraReset);
            SetUpSlot(MB.InputConfig.Pause);
            SetUpSlot(MB.InputConfig.TimeFaster);
            SetUpSlot(MB.InputConfig.TimeSlower);
            SetUpSlot(MB.InputConfig.Cancel);
            SetUpSlot(MB.InputConfig.BuildingRotation);
            SetUpSlot(MB.InputConfig.CopyBuilding);
            SetUpSlot(MB.InputConfig.ContinuousConstruction);
            SetUpSlot(MB.InputConfig.MoveToNextBuilding);
            SetUpSlot(MB.InputConfig.MoveToPrevBuilding);
            SetUpSlot(MB.InputConfig.RaceHighlight);
            SetUpSlot(MB.InputConfig.HighlightResources);
            SetUpSlot(MB.InputConfig.HighlightRecipes);
            SetUpSlot(MB.InputConfig.RainpunkOverlay);
        }

        void SetUpSlot(string label, string value)
        {
            // Post-increment fills the row at the current count, then advances the count. The
            // first call uses index 0 and leaves usedSlots at 1.
            this.GetOrCreate(slots, usedSlots++).SetUp(label, value);
        }
        
        void SetUpSlot(UnityEngine.InputSystem.InputAction action)
        {
            this.GetOrCreate(slots, usedSlots++).SetUp(MB.InputService.GetShortcutLabel(action), MB.InputService.GetBindingsName(action));
        }
        
        void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
        }
    }
}
