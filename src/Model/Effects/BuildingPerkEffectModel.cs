/*
 * Grants a building perk to one building type. OnApply registers the pair of names with
 * EffectsService and then applies the perk to every existing building of that model; OnRemove
 * reverses both steps in the same order. Only the matching building model counts as affected.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Building Perk")]
  public class BuildingPerkEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => perk.IsPositive;

    protected override string FormatedDescription => TryFormat(description.Text, perk.DisplayName, perk.GetDescription(null), building.displayName);

    protected override string GetDescriptionInfo => "{0} - perk name, {1} - perk description, {2} - building display name";

    public BuildingModel building;
    public BuildingPerkModel perk;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      EffectsService.GrantBuildingPerk(building.Name, perk.Name);

      // Buildings are matched by model reference, so each placed building of this type receives
      // the perk at apply time.
      foreach (var b in BuildingsService.Buildings.Values)
        if (b.BuildingModel == building)
          perk.Apply(b);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      EffectsService.RemoveBuildingPerk(building.Name, perk.Name);

      foreach (var b in BuildingsService.Buildings.Values)
        if (b.BuildingModel == building)
          perk.Remove(b);
    }

    public override string GetAmountText() => perk.GetAmountText();
    protected override Sprite GetDefaultIcon() => perk?.GetIcon();
    protected override Color GetTypeColor() => GetDefaultColor();
    public override bool HasImpactOn(BuildingModel building) => this.building == building;


  }
}
