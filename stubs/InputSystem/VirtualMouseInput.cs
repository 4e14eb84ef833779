// Stand-in for the engine's Input System package (UnityEngine.InputSystem.UI): VirtualMouseInput, a
// software mouse driven by gamepad actions. While enabled it owns a Mouse device ("VirtualMouse"):
// each frame the stick action moves its position by cursorSpeed pixels a second, and the button
// actions press its buttons.
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

namespace UnityEngine.InputSystem
{
    [System.Serializable]
    public struct InputActionProperty
    {
        [SerializeField] private InputAction m_Action;

        public InputActionProperty(InputAction action) { m_Action = action; }

        public InputAction action => m_Action;
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class VirtualMouseInput : MonoBehaviour
    {
        [SerializeField] private Graphic m_CursorGraphic;
        [SerializeField] private float m_CursorSpeed = 400;
        [SerializeField] private InputActionProperty m_StickAction;
        [SerializeField] private InputActionProperty m_LeftButtonAction;
        [SerializeField] private InputActionProperty m_RightButtonAction;
        [SerializeField] private InputActionProperty m_MiddleButtonAction;

        private Mouse m_VirtualMouse;

        public Mouse virtualMouse => m_VirtualMouse;
        public Graphic cursorGraphic { get => m_CursorGraphic; set => m_CursorGraphic = value; }
        public float cursorSpeed { get => m_CursorSpeed; set => m_CursorSpeed = value; }
        public InputActionProperty stickAction { get => m_StickAction; set => m_StickAction = value; }
        public InputActionProperty leftButtonAction { get => m_LeftButtonAction; set => m_LeftButtonAction = value; }
        public InputActionProperty rightButtonAction { get => m_RightButtonAction; set => m_RightButtonAction = value; }
        public InputActionProperty middleButtonAction { get => m_MiddleButtonAction; set => m_MiddleButtonAction = value; }

        protected virtual void OnEnable()
        {
            if (m_VirtualMouse == null)
                m_VirtualMouse = InputSystem.AddDevice<Mouse>("VirtualMouse");
            else if (!m_VirtualMouse.added)
                InputSystem.AddDevice(m_VirtualMouse);
        }

        protected virtual void OnDisable()
        {
            if (m_VirtualMouse != null && m_VirtualMouse.added)
                InputSystem.RemoveDevice(m_VirtualMouse);
        }

        /// <summary>Moves the virtual pointer by the stick and mirrors the button actions onto its buttons.</summary>
        protected virtual void Update()
        {
            if (m_VirtualMouse == null) return;
            var stick = m_StickAction.action != null ? m_StickAction.action.ReadValue<Vector2>() : Vector2.zero;
            // The position isn't clamped to the screen and the cursor graphic is never moved here,
            // unlike the package, which keeps the pointer on screen and moves its cursor with it.
            if (stick != Vector2.zero)
                InputState.Change(m_VirtualMouse.position, m_VirtualMouse.position.ReadValue() + stick * (m_CursorSpeed * Time.unscaledDeltaTime));
            Mirror(m_LeftButtonAction.action, m_VirtualMouse.leftButton);
            Mirror(m_RightButtonAction.action, m_VirtualMouse.rightButton);
            Mirror(m_MiddleButtonAction.action, m_VirtualMouse.middleButton);
        }

        private static void Mirror(InputAction action, Controls.ButtonControl button)
        {
            if (action == null) return;
            bool pressed = action.IsPressed();
            if (pressed != button.isPressed) InputState.Change(button, pressed ? 1f : 0f);
        }
    }
}
