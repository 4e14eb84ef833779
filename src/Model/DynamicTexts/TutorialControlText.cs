/*
 * Builds the camera-movement tutorial line for the current input device. On a gamepad it names the
 * virtual camera stick binding; otherwise it lists the four camera direction controls.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.DynamicTexts {
  [CreateAssetMenu(menuName = "Rendania/DynamicTexts/Tutorial Control")]
  public class TutorialControlText : DynamicText {

    [SerializeField] LocaText text;
    [SerializeField] LocaText handheldText;

    public override string GetDynamicText() {
      // The gamepad branch reads the stick binding through InputService.Config.UI rather than an
      // InputConfig constant.
      if (InputService.IsGamepad.Value) {
        return GetText(handheldText.key,
          InputService.GetBindingsName(InputService.Config.UI.VirtualCameraStick));

      }
      else {
        // Directions are passed in the order forward, left, backward, right, and the keyboard
        // text's slots must follow that order.
        return GetText(text.key,
          InputService.GetControlDisplayString(InputConfig.CameraForward),
          InputService.GetControlDisplayString(InputConfig.CameraLeft),
          InputService.GetControlDisplayString(InputConfig.CameraBackward),
          InputService.GetControlDisplayString(InputConfig.CameraRight));
      }
    }
  }
}
