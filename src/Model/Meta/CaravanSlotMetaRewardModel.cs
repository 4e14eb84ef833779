/*
 * Each consumption adds exactly one bonus caravan, whatever the amount field holds, then rebuilds
 * embark bonuses. The amount only feeds the displayed text.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Caravan Slot")]
    public class CaravanSlotMetaRewardModel : BaseFlatMetaReward, IPreviewableModel
    {
        protected override void OnConsume()
        {
            SO.MetaStateService.Perks.bonusCaravans++;
            SO.MetaStateService.RebuildEmbarkBonuses();
        }
    }
}
