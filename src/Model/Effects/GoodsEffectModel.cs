using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Reward of goods stored in the main storage; a relic that is still standing keeps them in its
  /// own rewards instead.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Goods")]
  public class GoodsEffectModel : EffectModel
  {
    public override bool IsPerk => false;
    public override bool IsPositive => true;

    public GoodRef good;

    protected override string FormatedDescription => GetText(description.key, good.amount, good.GetNameWithIcon());

    protected override string GetDescriptionInfo => "{0} - amount, {1} - good name with icon";

    /// <summary>
    /// The good granted by one apply.
    /// </summary>
    public Good GetScaledGood() => good.ToGood();

    protected override void OnApply(EffectContextType contextType, int contextId)
      => StorageService.Main.Store(GetScaledGood());

    public override string GetAmountText() => good.amount.ToString();
    public override string GetRawAmountText() => good.amount.ToString();
    public override int GetIntAmount() => good.amount;
    protected override Sprite GetDefaultIcon() => good.Icon;
    protected override Color GetTypeColor() => Settings.RewardColorRawGood;
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
