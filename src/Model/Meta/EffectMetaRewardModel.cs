/*
 * Unlocks an effect by adding its name to the meta content effect list. The displayed name,
 * description and icon all come from the effect itself.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Effect Unlock")]
    public class EffectMetaRewardModel : MetaRewardModel
    {
        public EffectModel effect;

        public override string DisplayName => effect.DisplayName;

        public override string Description => effect.Description;

        public override Sprite Icon => effect?.GetIcon();

        public override bool IsPerk => true;

        protected override void OnConsume()
        {
            // An effect missing from settings is logged as an error and not added. Otherwise the
            // Contains check below keeps the list free of duplicate names.
            if (!SO.Settings.ContainsEffect(effect.Name))
            {
                Log.Error(effect.Name + " is inactive but set as a reward!");
                return;
            }

            if (!SO.MetaStateService.Content.effects.Contains(effect.Name))
                SO.MetaStateService.Content.effects.Add(effect.Name);
        }

        public override string GetAmountText() => null;
    }
}
