/*
 * Hands meta currency to the economy service when consumed, converting the serialized reference
 * with ToCurrency. It reports IsPerk as false, and its amount text is the reference's amount.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Currency")]
    public class CurrencyMetaRewardModel : MetaRewardModel
    {
        public MetaCurrencyRef currency;
        public LocaText displayName;
        public LocaText description;

        public override string DisplayName => displayName.Text;

        public override string Description => description.Text;

        public override Sprite Icon => currency.currency?.Icon;

        public override bool IsPerk => false;

        protected override void OnConsume() => SO.MetaEconomyService.Add(currency.ToCurrency());

        public override string GetAmountText() => currency.amount.ToString();
    }
}
