/*
 * Chooses and shows a single world-map tooltip for the field under the pointer. Pointer moves from
 * the world blackboard are ignored while locked; the rest are checked for bounds and reveal state,
 * then routed through ordered tests to one tooltip type from TooltipsService. Every tooltip is
 * shown at the shared anchor with the same settings. SetToCurrent keeps one tooltip visible by
 * force-hiding the previous one. Clicking a playable field locks tooltips until the field preview
 * closes, and the tutorials HUD shifts the anchor horizontally.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
  public class WorldMapTooltipsController : WorldMB
  {
    [SerializeField] private RectTransform anchor;
    [SerializeField] private TooltipSettingsOverride settings;

    [Header("Settings")]
    [SerializeField] private float defaultX;
    [SerializeField] private float withTutorialsHUDX;

    /// <summary>
    /// Tooltip currently visible, or null; compared by reference in SetToCurrent.
    /// </summary>
    private Tooltip current;
    /// <summary>
    /// Set by a playable-field click and cleared when the field preview closes; while it is true,
    /// pointer moves are filtered out before reaching OnPointerMovedOnField.
    /// </summary>
    private bool isLocked;

    private void Start() => PrepareForEvents();

    private void PrepareForEvents()
    {
      WorldBlackboardService.OnPointerMovedOnField
        .Where(IsNotLocked)
        .Subscribe(OnPointerMovedOnField)
        .AddTo(this);

      WorldBlackboardService.OnPlayableFieldClicked
        .Subscribe(Lock)
        .AddTo(this);

      WorldBlackboardService.OnFieldPreviewClosed
        .Subscribe(Release)
        .AddTo(this);

      WorldBlackboardService.CustomGamePopupRequested
        .Subscribe(Hide)
        .AddTo(this);

      WorldBlackboardService.DailyChallengePopupRequested
        .Subscribe(Hide)
        .AddTo(this);

      WorldBlackboardService.OnTutorialsHUDShown
        .Subscribe(OnTutorialsHUDShown)
        .AddTo(this);

      WorldBlackboardService.OnTutorialsHUDHidden
        .Subscribe(OnTutorialsHUDHidden)
        .AddTo(this);
    }

    private void OnPointerMovedOnField(Vector3Int cubicPos)
    {
      // Leaving the map bounds hides any tooltip before a field is looked up.
      if (!InBounds(cubicPos))
      {
        Hide();
        return;
      }

      // Unrevealed fields go to ShowHiddenField, which still names seals but shows modifiers and
      // events only as a generic hidden object.
      if (!IsRevealed(cubicPos))
      {
        ShowHiddenField(WorldMapService.GetField(cubicPos));
        return;
      }

      ShowField(WorldMapService.GetField(cubicPos));
    }

    private void ShowHiddenField(WorldField field)
    {
      if (IsSeal(field))
      {
        ShowSealTooltip(field);
        return;
      }

      if (IsModifier(field) || IsEvent(field))
      {
        ShowHiddenObjectTooltip(field);
        return;
      }

      Hide();
    }

    /// <summary>
    /// The order of checks sets priority. A city wins over a seal, and objects on a field (seal,
    /// modifier, event) win over biome state; an unreachable field with a modifier, for example,
    /// shows the modifier tooltip, not the out-of-reach text. A field passing none of the tests
    /// hides the tooltip.
    /// </summary>
    private void ShowField(WorldField field)
    {
      if (IsCity(field))
      {
        ShowCityTooltip(GetCityField(field));
        return;
      }

      if (IsSeal(field))
      {
        ShowSealTooltip(field);
        return;
      }

      if (IsModifier(field))
      {
        ShowModifierTooltip(field);
        return;
      }

      if (IsEvent(field))
      {
        ShowEventTooltip(field);
        return;
      }

      if (IsDemoLocked(GetBiome(field)))
      {
        ShowDemoLocked(field);
        return;
      }

      if (CantReach(field))
      {
        ShowCantReach(field);
        return;
      }

      // Only sealed-biome fields can fail this test; the message is given the nearby seal's
      // minFragmentsToStart.
      if (CantAffordSealed(field))
      {
        ShowCantAffordSealed(field);
        return;
      }

      if (CanPlayOn(field))
      {
        ShowPlayableField(field);
        return;
      }

      Hide();
    }

    /// <summary>
    /// Capital fields count as cities, so they never reach the seal or playable checks.
    /// </summary>
    private bool IsCity(WorldField field) => field.IsCity() || field.IsCapitalField();
    private bool IsSeal(WorldField field) => MB.WorldStateService.HasSeal(field.CubicPos);
    private bool IsSealedBiome(WorldField field) => field.Biome == MB.Settings.worldConfig.sealedBiome;
    private bool IsModifier(WorldField field) => MB.WorldStateService.HasModifier(field.CubicPos);
    private bool IsEvent(WorldField field) => MB.WorldStateService.HasEvent(field.CubicPos);
    private bool IsDemoLocked(BiomeModel biome) => IsDemo() && !biome.canBePickedInDemo;
    private bool IsDemo() => MB.Build.isDemo;
    private bool CantReach(WorldField field) => !WorldMapService.HasAnyPathTo(field);
    private bool CantAffordSealed(WorldField field) => IsSealedBiome(field) && !WorldSealsService.CanAffordSeal(GetSealFor(field));
    private bool CanPlayOn(WorldField field) => WorldMapService.CanBePicked(field);
    private void ShowCityTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldCityTooltip>();
      tooltip.Show(anchor, MB.WorldStateService.GetDisplayNameFor(field.CubicPos), field.Biome, settings.settings);
      SetToCurrent(tooltip);
    }

    /// <summary>
    /// The demo check comes first, so a demo build in ironman mode still shows the demo-locked
    /// text.
    /// </summary>
    private void ShowSealTooltip(WorldField field)
    {
      if (IsDemo())
      {
        ShowSealLockedInDemoTooltip(field);
        return;
      }

      if (MB.IsIronman)
      {
        ShowIronmanSealTooltip(field);
        return;
      }

      ShowRegularSealTooltip(field);
    }

    private void ShowRegularSealTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldSealTooltip>();
      tooltip.Show(anchor, GetSealFor(field), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowIronmanSealTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldIronmanSealTooltip>();
      tooltip.Show(anchor, GetSealFor(field), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowSealLockedInDemoTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, GetSealFor(field).displayName.Text, GetText("WorldUI_FieldTooltip_DemoLocked"), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowModifierTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldModifierTooltip>();
      tooltip.Show(anchor, GetModifier(field), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowHiddenObjectTooltip(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, GetText("WorldUI_FieldTooltip_HiddenObject_Header"), GetText("WorldUI_FieldTooltip_HiddenObject_Desc"), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowEventTooltip(WorldField field)
    {
      // An event that can't be reached shows the same out-of-reach text as an unreachable field
      // instead of its own name.
      if (!WorldMapService.CanReachEvent(field))
      {
        ShowCantReach(field);
        return;
      }

      // The revealed event at this position holds a model reference that settings resolve to the
      // event model whose displayName heads the tooltip.
      var model = MB.Settings.GetWorldEvent(MB.WorldStateService.GetRevealedEvent(field.CubicPos).model);
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, model.displayName.Text, GetText("WorldUI_FieldTooltip_EventsGeneric_Desc"), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowDemoLocked(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, GetBiome(field).displayName.Text, GetText("WorldUI_FieldTooltip_DemoLocked"), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowCantReach(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, GetBiome(field).displayName.Text, GetText("WorldUI_FieldTooltip_OutOfReach"), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowCantAffordSealed(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTextTooltip>();
      tooltip.Show(anchor, field, GetBiome(field).displayName.Text, GetText("WorldUI_FieldTooltip_CantAffordSealed", GetSealFor(field).minFragmentsToStart), settings.settings);
      SetToCurrent(tooltip);
    }

    private void ShowPlayableField(WorldField field)
    {
      var tooltip = MB.TooltipsService.Get<WorldFieldTooltip>();
      tooltip.Show(anchor, field, settings.settings);
      SetToCurrent(tooltip);
    }

    private ModifierModel GetModifier(WorldField field) => MB.Settings.GetModifier(MB.WorldStateService.GetModifier(field.CubicPos).model);
    private BiomeModel GetBiome(WorldField field) => field.Biome;
    private bool InBounds(Vector3Int cubicPos) => WorldMapService.InBounds(cubicPos);
    private bool IsRevealed(Vector3Int cubicPos) => WorldMapService.IsRevealed(cubicPos, 1);
    /// <summary>
    /// A capital field maps to the field at Vector3Int.zero, so the city tooltip names that field;
    /// other cities pass through unchanged.
    /// </summary>
    private WorldField GetCityField(WorldField field) => field.IsCapitalField() ? WorldMapService.GetField(Vector3Int.zero) : field;

    private void SetToCurrent(Tooltip tooltip)
    {
      // Show has already run on the tooltip, so when TooltipsService returns the same instance,
      // calling Hide would force-hide the tooltip that was just filled in; the early return keeps
      // it visible.
      if (tooltip == current)
        return;

      Hide();

      current = tooltip;
    }

    private void Hide()
    {
      current?.ForceHide();
      current = null;
    }

    /// <summary>
    /// Hides first so no tooltip stays over the clicked field while pointer moves are being
    /// ignored.
    /// </summary>
    private void Lock()
    {
      Hide();
      isLocked = true;
    }

    private void Release() => isLocked = false;
    protected bool IsNotLocked() => !isLocked;
    private static WorldSealModel GetSealFor(WorldField field) => MB.WorldStateService.GetNearbySeal(field.CubicPos);

    /// <summary>
    /// Only the anchor's X changes, matching the tutorials HUD state.
    /// </summary>
    private void OnTutorialsHUDShown() => anchor.SetAnchoredX(withTutorialsHUDX);
    private void OnTutorialsHUDHidden() => anchor.SetAnchoredX(defaultX);

    private void EditorSetUp()
    {
      this.EnsureComponent(settings, out settings);
      this.EnsureComponent(anchor, out anchor, "TooltipsAnchor");
    }
  }
}
