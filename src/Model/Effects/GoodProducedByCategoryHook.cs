/*
 * Hook tied to the goods of one category, with a target amount. The matching goods are pulled from
 * Settings.Goods on the first GetGoods call and cached. A building counts as impacted when
 * RecipesService reports that it produces any of them.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects {
  public class GoodProducedByCategoryHook : HookLogic {
    public override HookLogicType Type => HookLogicType.GoodProducedByCategory;
    public bool cycles;

    public GoodCategoryModel category;

    public int amount;

    protected override string FormatedDescription => TryFormat(description.Text, category.displayName, amount);
    protected override string GetDescriptionInfo => "{0} - category name, {1} - amount";

    bool AmountNotValid => amount < 1;

    /// <summary>
    /// Built once and kept, so a category changed after the first GetGoods call is not reflected.
    /// </summary>
    List<GoodModel> goodsCache;

    public override bool HasImpactOn(BuildingModel building) {
      foreach ( GoodModel good in GetGoods() ) {
        if (RecipesService.IsBuildingProducing(building.Name, good.Name)) {
          return true;
        }
      }

      return false;
    }

    public override bool CanBeDrawn() => true;

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;

    public List<GoodModel> GetGoods()
      => goodsCache ??= Settings.Goods
        .Where(g => g.category == category)
        .ToList();
  }
}
