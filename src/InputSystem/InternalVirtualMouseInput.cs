using Rendania.Controller;

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// The game's virtual mouse: the input package's VirtualMouseInput driven by the UI map of the
    /// game's InputConfig (VirtualStick moves it, VirtualLMB/RMB/MMB press its buttons). The
    /// actions are taken on the first update, once the app services exist.
    /// </summary>
    public class InternalVirtualMouseInput : VirtualMouseInput
    {
        protected override void Update()
        {
            if (stickAction.action == null)
                UseGameActions();
            base.Update();
        }

        void UseGameActions()
        {
            var actions = MainController.Instance.AppServices.InputService.Config.UI;
            stickAction = new InputActionProperty(actions.VirtualStick);
            leftButtonAction = new InputActionProperty(actions.VirtualLMB);
            rightButtonAction = new InputActionProperty(actions.VirtualRMB);
            middleButtonAction = new InputActionProperty(actions.VirtualMMB);
        }
    }
}
