/*
 * Consuming this reward adds the integer amount to bonusCornerstonesRerolls in the meta perks,
 * accumulating across every reward of this kind.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Cornerstones Rerolls")]
    public class CornerstonesRerollsMetaRewardModel : BaseFlatMetaReward
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.bonusCornerstonesRerolls += amount;
    }
}
