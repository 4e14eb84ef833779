/*
 * Consuming this reward sets the dailyChallengeEnabled perk flag to true, so repeated consumption
 * has no further effect.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Daily Challenge Enabled")]
    public class DailyChallengeMetaRewardModel : SimpleMetaReward, IPreviewableModel
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.dailyChallengeEnabled = true;
    }
}
