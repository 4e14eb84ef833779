/*
 * Adjusts one of three villager speed factors in the shared effects state by amount: global, on
 * roads or off roads, chosen by type. OnRemove subtracts exactly what OnApply added, so each apply
 * and remove pair cancels out as long as amount and type stay unchanged between the two calls.
 */
using Rendania.Buildings;
using Rendania.Model.State;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Speed")]
  public class VillagersSpeedEffectModel : EffectModel {
    public float amount;
    public VillagerSpeedRewardType type;

    public override bool IsPerk => true;
    /// <summary>
    /// A negative amount slows villagers and marks the effect as not positive.
    /// </summary>
    public override bool IsPositive => amount > 0;
    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";

    EffectsState Effects => SO.StateService.Effects;

    protected override void OnApply(EffectContextType contextType, int contextId) {
      switch (type) {
        case VillagerSpeedRewardType.Global:
          Effects.globalSpeedFactor += amount;
          break;
        case VillagerSpeedRewardType.Roads:
          Effects.roadsSpeedFactor += amount;
          break;
        case VillagerSpeedRewardType.OffRoads:
          Effects.offroadSpeedFacotr += amount;
          break;
        // Any other enum value throws, so a new speed type needs a case in both OnApply and
        // OnRemove.
        default:
          throw new NotImplementedException(type.ToString());
      }
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      switch (type) {
        case VillagerSpeedRewardType.Global:
          Effects.globalSpeedFactor -= amount;
          break;
        case VillagerSpeedRewardType.Roads:
          Effects.roadsSpeedFactor -= amount;
          break;
        case VillagerSpeedRewardType.OffRoads:
          Effects.offroadSpeedFacotr -= amount;
          break;
        default:
          throw new NotImplementedException(type.ToString());
      }
    }

    /// <summary>
    /// Both texts format amount as a percentage and differ only in the two flags passed to
    /// GetPercentage; the raw form is the one that feeds the description.
    /// </summary>
    public override string GetAmountText() => GetPercentage(amount, true, true);
    public override string GetRawAmountText() => GetPercentage(amount, false, false);

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorVillagerSpeed;

    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
