/*
 * On apply, adds amount, which may be negative, to the world's bonus preparation points and
 * publishes the change. Remove is empty, so nothing is undone.
 */
using Rendania.Model.Configs;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Preparation Points")]
  public class PreparationPointsModel : BaseFlatCycleEffectModel
  {
    public override bool IsPerk => false;
    public override bool ShowAsModifier => false;

    protected override void OnApply()
    {
      SO.WorldStateService.CycleEffects.bonusPreparationPoints += amount;
      SO.MetaPerksService.OnBonusPreparationPointsGranted.OnNext(amount);
    }

    protected override void OnRemove() { }

    public override bool CanBeDrawn()
    {
      // A negative effect can be drawn only if the current bonus covers it; for example, -2 needs
      // at least 2 points.
      return amount > 0 || SO.WorldStateService.CycleEffects.bonusPreparationPoints >= Mathf.Abs(amount);
    }

    public override string GetDrawLockReason()
    {
      return GetText("CycleEffect_BlockedReason_PreparationPoints");
    }
  }
}
