/*
 * Reuses the death effect's selection, but chosen villagers leave with the given reason instead of
 * dying, and villagers already leaving are skipped.
 */
using Rendania.Characters.Villagers;
using UnityEngine;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Leaving")]
  public class VillagersLeavingEffectModel : VillagersDeathEffectModel {
    protected override void Kill(Villager villager, VillagerLossType type, string reason, EffectContextType contextType, int contextId) {
      villager.Leave(reason);
    }

    protected override bool CanBePicked(Villager villager) {
      return base.CanBePicked(villager) && !villager.state.isLeaving;
    }
  }
}
