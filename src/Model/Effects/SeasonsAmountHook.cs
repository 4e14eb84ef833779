/*
 * Hook with an int season count, default 3 and 1 to 20 in the inspector, used for description
 * argument {0}, amount text and int amount; it reports no building impact.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class SeasonsAmountHook : HookLogic {
    [Range(1, 20)]
    public int amount = 3;

    public override HookLogicType Type => HookLogicType.SeasonsAmount;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    public override bool HasImpactOn(BuildingModel building) => false;

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;
  }
}
