/*
 * Shifts the cycle's year count by amount on apply and by the negated amount on remove, so the two
 * calls cancel each other out.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Years")]
  public class YearsCycleEffectModel : BaseFlatCycleEffectModel
  {
    public override bool IsPerk => false;
    public override bool ShowAsModifier => false;

    protected override void OnApply()
    {
      SO.WorldCalendarService.ChangeCycleYears(amount);
    }

    protected override void OnRemove()
    {
      SO.WorldCalendarService.ChangeCycleYears(-amount);
    }
  }
}
