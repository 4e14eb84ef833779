/*
 * Consuming this reward sets the customGameEnabled perk flag to true, and nothing in this reward
 * sets it back to false.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Custom Game Enabled")]
    public class CustomGameMetaRewardModel : SimpleMetaReward, IPreviewableModel
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.customGameEnabled = true;
    }
}
