/*
 * Consuming this reward sets the consumptionControlEnabled perk flag to true. Nothing here clears
 * it, so repeats change nothing.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Consumption Control")]
    public class ConsumptionControlMetaRewardModel : SimpleMetaReward, IPreviewableModel
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.consumptionControlEnabled = true;
    }
}
