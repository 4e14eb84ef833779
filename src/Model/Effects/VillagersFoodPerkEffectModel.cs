/*
 * Records the perk's name in the effects state's villagersFoodPerks when applied and takes it out
 * when removed. Unlike the plain villager perk effect, it touches no villager directly.
 */
using Rendania.Characters.Villagers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Food Perk")]
  public class VillagersFoodPerkEffectModel : EffectModel {
    public VillagerPerkModel perk;

    public override bool IsPerk => true;
    /// <summary>
    /// The sign, amount text and icon come from the wrapped perk, so the same effect counts as good
    /// or bad depending on that perk.
    /// </summary>
    public override bool IsPositive => perk.isPositive;
    protected override string FormatedDescription => TryFormat(
        description.Text,
        perk.displayName,
        perk.Description
    );
    protected override string GetDescriptionInfo => "{0} - perk name, {1} - perk description";

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.StateService.Effects.villagersFoodPerks.Add(perk.Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      SO.StateService.Effects.villagersFoodPerks.Remove(perk.Name);
    }

    public override string GetAmountText() => perk?.GetAmountText();

    protected override Sprite GetDefaultIcon() => perk?.Icon;

    protected override Color GetTypeColor() => GetDefaultColor();

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
