/*
 * Attaches a villager perk to one building model through the workplaces service when applied and
 * detaches it when removed. The sign, amount text and icon all come from the perk.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Workplace Perk")]
  public class WorkplacePerkEffectModel : EffectModel {
    public BuildingModel building;
    public VillagerPerkModel perk;

    public override bool IsPerk => true;
    public override bool IsPositive => perk.isPositive;
    protected override string FormatedDescription => TryFormat(
        description.Text,
        building.displayName,
        perk.displayName,
        perk.Description
    );
    protected override string GetDescriptionInfo => "{0} - building name, {1} - perk name, {2} - perk description";

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.WorkplacesService.AddPerk(building, perk);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      SO.WorkplacesService.RemovePerk(building, perk);
    }

    public override string GetAmountText() => perk.GetAmountText();

    protected override Sprite GetDefaultIcon() => perk?.Icon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorWorkplacePerk;

    /// <summary>
    /// The parameter shadows the field, so this.building is the effect's own model, and only that
    /// building model reports an impact.
    /// </summary>
    public override bool HasImpactOn(BuildingModel building) => this.building == building;
  }
}
