/*
 * Fills the time-control tutorial text with the current display string of the Pause control.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.DynamicTexts {
  [CreateAssetMenu(menuName = "Rendania/Dynamic Texts/Tutorial Time Control")]
  public class TutorialTimeControlText : DynamicText {

    [SerializeField] LocaText text;

    public override string GetDynamicText() {
      return GetText(text.key, InputService.GetControlDisplayString(InputConfig.Pause));
    }
  }
}
