/*
 * Unlocks one capital home decoration by appending the decoration's name to the perks' decoration
 * list when the reward is consumed.
 */
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Capital Home Decoration")]
    public class CapitalHomeDecorationMetaRewardModel : SimpleMetaReward, IPreviewableModel
    {
        [SerializeField] private CapitalHomeDecorationModel decoration;

        public override bool IsPerk => true;

        protected override void OnConsume()
        {
            // Already-unlocked decorations return early, so this reward never adds a duplicate
            // name to the list.
            if (SO.MetaPerksService.IsHomeDecorationUnlocked(decoration))
                return;

            SO.MetaStateService.Perks.capitalHomeDecorations.Add(decoration.Name);
        }
    }
}
