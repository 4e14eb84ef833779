/*
 * Consuming this reward adds the float amount to the currencyMultiplayer perk value, so multiple
 * such rewards stack additively in meta state.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Currency Multiplayer")]
    public class CurrencyMultiplayerMetaRewardModel : BasePercentageMetaReward, IPreviewableModel
    {
        protected override void OnConsume() => SO.MetaStateService.Perks.currencyMultiplayer += amount;
    }
}
