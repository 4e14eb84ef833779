/*
 * On apply, adds amount to the world's bonus embark range and announces it through the
 * vision-change stream. Remove is empty, so this effect never takes the bonus back.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Next Embark Range")]
  public class NextEmbarkRangeModel : BaseFlatCycleEffectModel
  {
    public override bool IsPerk => false;
    public override bool ShowAsModifier => false;

    protected override void OnApply()
    {
      SO.WorldStateService.CycleEffects.bonusEmbarkRange += amount;
      SO.MetaPerksService.OnBonusVisionChanged.OnNext(amount);
    }

    protected override void OnRemove() { }
  }
}
