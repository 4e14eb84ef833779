/*
 * Formats one localized text with the display strings of a list of keybinds set in the inspector.
 */
using Rendania.Services;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.DynamicTexts {

  [CreateAssetMenu(menuName = "Rendania/DynamicTexts/Multiple Keybinds")]
  public class MultipleKeybindsText : DynamicText {

    [SerializeField] LocaText text;    
    [SerializeField] KeybindType[] keybinds;

    public override string GetDynamicText() {
      // Each keybind is turned into its display string in array order. An empty array gives
      // GetText no extra arguments.
      return GetText(text.key, keybinds.Select(InputService.GetControlDisplayString).ToArray());
    }
  }

}
