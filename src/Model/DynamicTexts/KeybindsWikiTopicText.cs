/*
 * Builds the keybinds help topic from four localized sections, each given the current binding
 * names of its controls. The sections are joined with blank lines.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.DynamicTexts {

  [CreateAssetMenu(menuName = "Rendania/Dynamic Texts/Keybinds Wiki Topic")]
  public class KeybindsWikiTopicText : DynamicText {

    [SerializeField] LocaText generalText;
    [SerializeField] LocaText overlaysText;
    [SerializeField] LocaText buildingsText;
    [SerializeField] LocaText panelsText;    

    /// <summary>
    /// Sections come in a fixed order (general, overlays, buildings, panels), separated by one
    /// blank line each.
    /// </summary>
    public override string GetDynamicText() {
      return $"{GetMainText()}\n\n{GetOverlaysText()}\n\n{GetBuildingsText()}\n\n{GetPanelText()}";
    }

    /// <summary>
    /// The binding names are passed to GetText in this order, so reordering them changes which
    /// binding fills each slot of the general text.
    /// </summary>
    string GetMainText() {
      return GetText(generalText.key, 
        InputService.GetBindingsName(InputConfig.MarkingTrees),
        InputService.GetBindingsName(InputConfig.ClearingTreesMarking),
        InputService.GetBindingsName(InputConfig.CameraReset),
        InputService.GetBindingsName(InputConfig.RemovalButton));
    }

    /// <summary>
    /// Five overlay bindings go in order: race highlight, resources, recipes, blight and rainpunk.
    /// </summary>
    string GetOverlaysText() {
      return GetText(overlaysText.key,
        InputService.GetBindingsName(InputConfig.RaceHighlight),
        InputService.GetBindingsName(InputConfig.HighlightResources),
        InputService.GetBindingsName(InputConfig.HighlightRecipes),
        InputService.GetBindingsName(InputConfig.BlightOverlay),
        InputService.GetBindingsName(InputConfig.RainpunkOverlay));
    }

    /// <summary>
    /// InputModifierMore is passed as both the first and the sixth argument, so the buildings text
    /// receives it in two slots.
    /// </summary>
    string GetBuildingsText() {
      return GetText(buildingsText.key,
        InputService.GetBindingsName(InputConfig.InputModifierMore),
        InputService.GetBindingsName(InputConfig.MoveBuilding),
        InputService.GetBindingsName(InputConfig.BuildingRotation),
        InputService.GetBindingsName(InputConfig.MoveToNextBuilding),
        InputService.GetBindingsName(InputConfig.MoveToPrevBuilding),
        InputService.GetBindingsName(InputConfig.InputModifierMore));
    }

    /// <summary>
    /// Panel bindings come first, then the InputModifierMore binding as the last argument.
    /// </summary>
    string GetPanelText() {
      return GetText(panelsText.key,
        InputService.GetBindingsName(InputConfig.RecipesPopup),
        InputService.GetBindingsName(InputConfig.OrdersPopup),
        InputService.GetBindingsName(InputConfig.TradeRoutesPopup),
        InputService.GetBindingsName(InputConfig.InputModifierMore));
    }

  }

}
