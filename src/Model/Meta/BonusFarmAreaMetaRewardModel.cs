/*
 * Consuming this reward adds its integer amount to the bonusFarmArea perk counter in meta state,
 * so repeated consumption accumulates.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Farm Area")]
    public class BonusFarmAreaMetaRewardModel : BaseFlatMetaReward, IPreviewableModel
    {
        protected override void OnConsume()
        {
            SO.MetaStateService.Perks.bonusFarmArea += amount;
        }
    }
}
