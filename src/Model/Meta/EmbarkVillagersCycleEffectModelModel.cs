using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Meta
{
  [CreateAssetMenu(menuName = "Rendania/Cycle Effects/Embark Villagers")]
  public class EmbarkVillagersCycleEffectModelModel : BaseFlatCycleEffectModel
  {
    protected override void OnApply()
    {
      SO.CycleEffectsService.ChangeEmbarkVillagers(amount);
    }

    protected override void OnRemove()
    {
      SO.CycleEffectsService.ChangeEmbarkVillagers(-amount);
    }

    /// <summary>
    /// Positive amounts are always drawable; other amounts depend on the caravan check.
    /// </summary>
    public override bool CanBeDrawn()
    {
      return amount > 0 || HasEnoughVillagersToRemove();
    }

    private bool HasEnoughVillagersToRemove()
    {
      // A loss is allowed only if some caravan keeps at least SO.Settings.gameplayRaces villagers
      // afterwards, e.g. 5 villagers, amount -2, needs 3 >= limit since the negative amount is
      // added.
      return SO.MetaStateService.EmbarkBonuses.caravans.Any(c => c.villagers.Count + amount >= SO.Settings.gameplayRaces);
    }

    public override string GetDrawLockReason()
    {
      return GetText("CycleEffect_BlockedReason_Villagers");
    }
  }
}
