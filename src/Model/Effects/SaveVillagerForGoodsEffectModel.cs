using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Perk that lets a villager who would be lost be saved for a price in goods, paid from the main
  /// storage; each stack registers this effect's Name once.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Save Villager For Goods")]
  public class SaveVillagerForGoodsEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => true;

    public GoodRef price;

    protected override string FormatedDescription => GetText(description.key, price.amount, price.GetNameWithIcon());

    protected override string GetDescriptionInfo => "{0} - amount, {1} - good name with icon";

    protected override void OnApply(EffectContextType contextType, int contextId)
      => StateService.Effects.saveVillagersForGoodsEffects.Add(Name);

    protected override void OnRemove(EffectContextType contextType, int contextId)
      => StateService.Effects.saveVillagersForGoodsEffects.Remove(Name);

    public override string GetAmountText() => price.amount.ToString();
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetDefaultColor();
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
