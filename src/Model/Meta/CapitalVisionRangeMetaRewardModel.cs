/*
 * Consuming this reward only writes an error to the log. No perk or meta state changes, and the
 * amount feeds only the displayed text.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Capital Vision Range")]
    public class CapitalVisionRangeMetaRewardModel : BaseFlatMetaReward, IPreviewableModel
    {
        protected override void OnConsume()
        {
            Log.Error("Capital vision Meta Reward is used, but it's currently doing nothing and will be removed!");
        }
    }
}
