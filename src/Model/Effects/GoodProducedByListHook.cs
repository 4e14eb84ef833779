/*
 * Hook over an explicit array of goods with a target amount, shown as description argument {0}; a
 * building is impacted when it produces at least one listed good.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class GoodProducedByListHook : HookLogic {
    public override HookLogicType Type => HookLogicType.GoodProducedByList;
    public bool cycles;

    public int amount;

    public GoodModel[] goods;

    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    bool AmountNotValid => amount < 1;

    /// <summary>
    /// Returns at the first producing good; an empty array gives false.
    /// </summary>
    public override bool HasImpactOn(BuildingModel building) {
      foreach ( GoodModel good in goods ) {
        if (RecipesService.IsBuildingProducing(building.Name, good.Name)) {
          return true;
        }
      }

      return false;
    }

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;
  }
}
