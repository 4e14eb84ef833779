/*
 * Hook with a float reputation penalty amount, default 1, used for its description argument,
 * amount text and float amount; it reports no building impact and is always drawable.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class ReputationPenaltyGainedHook : HookLogic {
    [Range(0.1f, 10)]
    public float amount = 1;

    public override HookLogicType Type => HookLogicType.ReputationPenaltyGained;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override float GetFloatAmount() => amount;
  }
}
