/*
 * While applied, adds tag to FitnessService's locked effects tags and removes it again on remove;
 * unlike other simple effects, it uses the common negative reward color.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Block Effects By Tag")]
  public class BlockEffectsByTagEffectModel : BaseSimpleEffectModel
  {
    public ModelTag tag;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      FitnessService.AddLockedEffectsTag(tag);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      FitnessService.RemoveLockedEffectsTag(tag);
    }

    protected override Color GetTypeColor() => Settings.RewardColorCommonNegative;
  }
}
