/*
 * A cycle effect that changes the goods caravans take on embark, using a configured good and a
 * signed amount. Apply passes the good to the cycle effects service, and Remove passes the same
 * good with the amount negated, so Remove undoes Apply. A negative effect can be drawn only when
 * the first caravan already carries at least that many of the good.
 */
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Embark Good")]
  public class EmbarkGoodCycleEffectModel : CycleEffectModel
  {
    public GoodRef good;
    public LocaText displayName;
    public LocaText description;

    public override string DisplayName => GetText(displayName.key, good.DisplayName);
    public override Sprite Icon => good.good?.icon;
    public override bool IsPerk => true;
    public override bool ShowAsModifier => false;
    /// <summary>
    /// A zero amount counts as negative here and takes the negative color.
    /// </summary>
    public override bool IsPositive => good.amount > 0;

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          good.DisplayName,
          GetRawAmountText(),
          good.GetNameWithIcon()
      );
    }

    protected override void OnApply()
    {
      SO.CycleEffectsService.ChangeEmbarkGoods(
          good.ToGood()
      );
    }

    protected override void OnRemove()
    {
      SO.CycleEffectsService.ChangeEmbarkGoods(
          new Good(
              good.Name,
              -good.amount
          )
      );
    }

    public override string GetAmountText()
    {
      return good.amount.ToString();
    }

    public override string GetRawAmountText()
    {
      // The "0;0" format prints only the magnitude, so -3 and 3 both give "3"; the sign is
      // conveyed separately through GetColor.
      return string.Format("{0:0;0}", good.amount);
    }

    public override Color GetColor()
    {
      return IsPositive
          ? SO.Settings.RewardColorRawGood
          : SO.Settings.RewardColorCommonNegative;
    }

    public override bool CanBeDrawn()
    {
      return good.amount > 0 || HasEnoughGoodsToRemove();
    }

    private bool HasEnoughGoodsToRemove()
    {
      // Adds up every entry with the good's name in the first caravan, so two stacks of 2 cover an
      // amount of -4.
      return SO.MetaStateService.EmbarkBonuses.caravans.First().embarkGoods
          .Sum(g => g.name == good.Name ? g.amount : 0) >= Mathf.Abs(good.amount);
    }

    public override string GetDrawLockReason()
    {
      return GetText(
          "CycleEffect_BlockedReason_Goods",
          GetRawAmountText(),
          good.GetNameWithIcon()
      );
    }

    protected override string GetDescriptionArgument(int index)
    {
      // Argument 3 combines the amount with the good's name and icon; every other index goes to
      // the base class.
      if (index == 3)
        return $"{GetRawAmountText()} {good.GetNameWithIcon()}";

      return base.GetDescriptionArgument(index);
    }
  }
}
