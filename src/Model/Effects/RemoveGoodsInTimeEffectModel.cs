using System.Linq;
using Rendania.Buildings;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Perk that takes amount goods, drawn from possibleGoods, out of the main storage every
  /// interval seconds of game time; the storage service runs the ticks.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Remove Goods In Time")]
  public class RemoveGoodsInTimeEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => false;

    public int amount = 1;
    public float interval = 60f;
    public GoodModel[] possibleGoods = new GoodModel[0];

    protected override string FormatedDescription => GetText(description.key, amount, interval);

    protected override string GetDescriptionInfo => "{0} - amount, {1} - interval in seconds";

    /// <summary>
    /// The first removal comes one interval after the effect is applied.
    /// </summary>
    protected override void OnApply(EffectContextType contextType, int contextId)
      => StateService.Effects.goodsToRemove.Add(new TimedGoodsEffectState { model = Name, nextTick = GameTime + interval });

    /// <summary>
    /// Removes one stack: the first timer registered under this effect's Name.
    /// </summary>
    protected override void OnRemove(EffectContextType contextType, int contextId)
      => StateService.Effects.goodsToRemove.Remove(StateService.Effects.goodsToRemove.FirstOrDefault(s => s.model == Name));

    public override string GetAmountText() => $"-{amount}";
    public override int GetIntAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => Settings.RewardColorCommonNegative;
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
