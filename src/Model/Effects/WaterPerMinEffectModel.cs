/*
 * Adds a per-minute supply of one water type through the storage service when applied and removes
 * the same amount when removed. Editor validation rejects an amount that is not positive.
 */
using Rendania.Buildings;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Water Per Minute")]
  public class WaterPerMinEffectModel : EffectModel, IValidable {
    public WaterModel water;
    public int amount;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    protected override string FormatedDescription => TryFormat(
        description.Text,
        water.GetNameWithIcon(),
        amount
    );

    protected override string GetDescriptionInfo => "{0} - good name, {1} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.StorageService.AddsWaterPerMinute(water, amount);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      SO.StorageService.RemoveWaterPerMinute(water, amount);
    }

    public override string GetAmountText() => GetText(Texts.Effects.PerMinute, amount);

    /// <summary>
    /// The custom format has positive, negative and zero sections: 5 gives "5", -5 gives "5" with
    /// no sign, and 0 gives an empty string.
    /// </summary>
    public override string GetRawAmountText() => $"{amount:0;0;}";

    public override int GetIntAmount() => amount;

    protected override Sprite GetDefaultIcon() => water?.Icon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorGoodPerMin;

    public override bool HasImpactOn(BuildingModel building) => false;

    /// <summary>
    /// Returns null when the amount is valid, so callers must treat null as no problems; an amount
    /// of 0 or below yields a single message.
    /// </summary>
    List<string> IValidable.GetProblems() {
      if (amount <= 0) {
        return new List<string>() { "Amount must be positive" };
      }
      return null;
    }
  }
}
