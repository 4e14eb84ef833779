/*
 * Consuming this reward passes the same integer amount to MetaPerksService twice: once as bonus
 * capital vision and once as bonus embark range.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Embark Range")]
    public class BonusEmbarkRangeMetaRewardModel : BaseFlatMetaReward, IPreviewableModel
    {
        protected override void OnConsume()
        {
            SO.MetaPerksService.GrantBonusCapitalVision(amount);
            SO.MetaPerksService.GrantBonusEmbarkRange(amount);
        }
    }
}
