/*
 * Grants a villager perk through the effects service and also applies it to each villager present
 * at that moment. Removal reverses both steps in the same order.
 */
using Rendania.Characters.Villagers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Perk")]
  public class VillagersPerkEffectModel : EffectModel {
    public VillagerPerkModel perk;

    public override bool IsPerk => true;
    /// <summary>
    /// Whether the effect counts as positive is taken from the perk model.
    /// </summary>
    public override bool IsPositive => perk.isPositive;
    protected override string FormatedDescription => TryFormat(
        description.Text,
        perk.displayName,
        perk.Description
    );
    protected override string GetDescriptionInfo => "{0} - perk name, {1} - perk description";

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.EffectsService.GrantVillagerPerk(perk.Name);
      // This loop covers only the villagers currently held by VillagersService.
      foreach (var villager in SO.VillagersService.Villagers.Values) {
        villager.ApplyOtherPerk(perk);
      }
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      SO.EffectsService.RemoveVillagerPerk(perk.Name);
      foreach (var villager in SO.VillagersService.Villagers.Values) {
        villager.RemoveOtherPerk(perk);
      }
    }

    public override string GetAmountText() => perk.GetAmountText();

    protected override Sprite GetDefaultIcon() => perk?.Icon;

    protected override Color GetTypeColor() => GetDefaultColor();

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
