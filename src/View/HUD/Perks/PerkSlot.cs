/*
 * Displays one perk in the HUD. SetUp looks up the perk's effect model in settings by name, then
 * fills the stacks badge and the effect slot. Hovering shows the shared perk tooltip for that
 * model and state. The slot remembers which model it put on the tooltip, so a reused or disabled
 * slot can take that tooltip down.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.View.HUD.Perks
{
  public class PerkSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
  {
    [SerializeField] private RectTransform rect;
    [SerializeField] private EffectSlot effectSlot;
    [SerializeField] private TMP_Text stacksText;
    [SerializeField] private GameObject stacksParent;

    PerkState state;
    EffectModel model;
    /// <summary>
    /// Model this slot last put on the tooltip, or null; it lets SetUp and OnDisable hide only a
    /// tooltip this slot opened.
    /// </summary>
    EffectModel shownOnTooltip;

    public void SetUp(PerkState state)
    {
      this.state = state;

      SetUpModel();
      SetUpStacks();
      SetUpEffectSlot();
      // Runs after the model is updated, so a slot reused for a different perk while hovered
      // closes the old perk's tooltip.
      TryHidingTooltip();
    }

    void SetUpModel()
    {
      model = MB.Settings.GetEffect(state.name);
    }

    void SetUpEffectSlot()
    {
      effectSlot.SetUp(model);
    }

    void SetUpStacks()
    {
      if (stacksParent == null) return;

      // The badge appears only for more than one stack, but the text is always written: 1 stack
      // hides the badge and still sets "x1".
      stacksParent.SetActive(state.stacks > 1);
      stacksText.text = $"x{state.stacks}";
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => ShowTooltip();
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => HideTooltip();

    void TryHidingTooltip()
    {
      if (shownOnTooltip != null && shownOnTooltip != model) HideTooltip();
    }

    void ShowTooltip()
    {
      shownOnTooltip = model;
      GetTooltip()?.Show(rect, GetTooltipSettings(), model, state);
    }

    void HideTooltip()
    {
      GetTooltip()?.Hide(rect);
      shownOnTooltip = null;
    }

    PerkTooltip GetTooltip() => TooltipsService.Get<PerkTooltip>();
    /// <summary>
    /// Null when no override component is present.
    /// </summary>
    TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

    void OnDisable()
    {
      if (shownOnTooltip != null) HideTooltip();
    }

    void EditorSetUp()
    {
      this.EnsureComponent(rect, out rect);
      this.EnsureComponent(effectSlot, out effectSlot);
      this.EnsureComponent(stacksText, out stacksText, "StacksBadge/Counter");
      EnsureComponent(stacksParent, out stacksParent, "StacksBadge");
    }
  }
}
