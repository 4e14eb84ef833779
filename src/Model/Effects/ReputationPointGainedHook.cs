/*
 * Hook with an int reputation point amount, default 1, exposed as description argument {0}, amount
 * text and int amount; it reports no building impact and is always drawable.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class ReputationPointGainedHook : HookLogic {
    [Range(1, 10)]
    public int amount = 1;

    public override HookLogicType Type => HookLogicType.ReputationPointGained;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;
  }
}
