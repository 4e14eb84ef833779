/*
 * Hook for one good reference whose amount feeds the description, amount text and int amount;
 * impact means the building produces that good.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class GoodProducedHook : HookLogic {
    public override HookLogicType Type => HookLogicType.GoodProduced;
    public bool cycles;

    public GoodRef good;

    protected override string FormatedDescription => TryFormat(description.Text, good.GetNameWithIcon(), good.amount);
    protected override string GetDescriptionInfo => "{0} - good name, {1} - amount";

    /// <summary>
    /// With good null the lifted comparison yields false, so a missing good does not count as an
    /// invalid amount.
    /// </summary>
    bool AmountNotValid => good?.amount < 1;

    public override bool HasImpactOn(BuildingModel building)
      => RecipesService.IsBuildingProducing(building.Name, good.Name);

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => good.amount.ToString();

    public override int GetIntAmount() => good.amount;
  }
}
