/*
 * Consuming this reward sets the homeEnbabled perk flag to true, and nothing here resets it, so
 * repeats have no further effect.
 */
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Capital Home Unlock")]
    public class CapitalHomeUnlockMetaRewardModel : SimpleMetaReward, IPreviewableModel
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.homeEnbabled = true;
    }
}
