/*
 * On apply, changes the cycle's seal fragment count by amount and publishes the change, while
 * Remove does nothing. A loss can be drawn only when enough fragments are already held.
 */
using Rendania.Model.Configs;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Seal Fragments")]
  public class SealFragmentsModel : BaseFlatCycleEffectModel
  {
    public override bool IsPerk => false;
    public override bool ShowAsModifier => false;

    protected override void OnApply()
    {
      SO.WorldStateService.Cycle.sealFragments += amount;
      // Only gains raise the lifetime total, so a loss lowers sealFragments but leaves
      // totalSealFragments unchanged.
      if (amount > 0)
        SO.WorldStateService.Cycle.totalSealFragments += amount;

      SO.WorldBlackboardService.OnSealFragmentsAmountChanged.OnNext(amount);
    }

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          GetRawAmountText() + " <sprite name=seal_fragments> " + GetText(Texts.SealFragments),
          durationInWonGames
      );
    }

    protected override void OnRemove() { }

    public override bool CanBeDrawn()
    {
      return amount > 0 || SO.WorldStateService.Cycle.sealFragments >= Mathf.Abs(amount);
    }

    public override string GetDrawLockReason()
    {
      return GetText("CycleEffect_BlockedReason_Fragments");
    }
  }
}
