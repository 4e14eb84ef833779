/*
 * Chooses the "press to continue" tutorial text based on whether a gamepad is the current input.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.DynamicTexts {
  [CreateAssetMenu(menuName = "Rendania/Dynamic Texts/Tutorial Any Key")]
  public class TutorialAnyKeyText : DynamicText {

    [SerializeField] LocaText text;
    [SerializeField] LocaText handheldText;

    public override string GetDynamicText() {
      // On a gamepad, the handheld text gets the ContinueTutorial binding name. Otherwise the
      // plain text is returned as-is with no binding inserted.
      if (InputService.IsGamepad.Value) {
        return GetText(handheldText.key, InputService.GetBindingsName(InputConfig.ContinueTutorial));

      }
      else {
        return text.Text;
      }
    }
  }
}
