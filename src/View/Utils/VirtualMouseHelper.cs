/*
 * Switches between the hardware cursor and a gamepad-driven virtual mouse, following the input
 * service's gamepad flag, and publishes the active virtual mouse to the input service. It keeps
 * the pointer scale matched to the canvas, scales cursor speed with horizontal resolution, and
 * clamps the virtual mouse to the screen after each frame.
 */
using Rendania.Services.Input;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UniRx;

namespace Rendania.View.Utils
{
    public class VirtualMouseHelper : MB
    {
        [Header("Settings")]
        [SerializeField] float defaultMouseSensitivity = 1250f;

        // Required refs
        [SerializeField] RectTransform canvasRect;
        [SerializeField] RectTransform mouseSpace;
        [SerializeField] RectTransform pointerRect;
        [SerializeField] InternalVirtualMouseInput virtualMouse;

        void Start()
        {
            // Starts in mouse mode with this component disabled, so Update and LateUpdate run only
            // while a gamepad is active.
            AdjustPointer(false);
            CallWhenControllerReady(SetUp);
        }

        void SetUp()
        {
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            InputService.IsGamepad.Subscribe(AdjustPointer).AddTo(this);
            ClientPrefsService.Resolution.Subscribe(AdjustToResolution).AddTo(this);
        }

        void AdjustToResolution(Resolution res)
        {
            // Example: width 2560 gives 1250 × 2560 / 1920 ≈ 1666.7; at width 1920 the speed stays
            // 1250.
            virtualMouse.cursorSpeed = defaultMouseSensitivity * (res.width / 1920f);
        }

        void AdjustPointer(bool isGamepad)
        {
            enabled = isGamepad;
            virtualMouse.enabled = isGamepad;
            virtualMouse.cursorGraphic.enabled = isGamepad;

            InputService.VirtualMouse.Value = isGamepad ? virtualMouse : null;
            Cursor.visible = !isGamepad;
        }

        void Update() 
        {
            AdjustScale();
        }

        void AdjustScale()
        {
            // mouseSpace gets the inverse of the canvas scale, cancelling it, while pointerRect
            // copies it; a canvas scale of 0.5 gives mouseSpace 2.
            var scale = 1 / canvasRect.localScale.x;
            mouseSpace.localScale = new Vector3(scale, scale, scale);
            pointerRect.localScale = canvasRect.localScale;
        }

        void LateUpdate()
        {            
            Vector2 pos = virtualMouse.virtualMouse.position.value;

            pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
            pos.y = Mathf.Clamp(pos.y, 0, Screen.height);

            // Writes the clamped position back into the device state so the virtual mouse cannot
            // leave the screen.
            UnityEngine.InputSystem.LowLevel.InputState.Change(virtualMouse.virtualMouse.position, pos);
        }

    }
}
