/*
 * Consuming this reward adds the float amount to the construction speed bonus rate perk, so
 * several such rewards stack additively.
 */
using Rendania.Services;

namespace Rendania.Model.Meta
{
    [UnityEngine.CreateAssetMenu(menuName = "Rendania/Meta Rewards/Construction Speed")]
    public class ConstructionSpeedMetaRewardModel : BasePercentageMetaReward
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.constructionSpeedBonusRate += amount;
    }
}
