/*
 * Adds a good to the caravan goods in meta content and then rebuilds embark bonuses. The name and
 * description are formatted from localization keys using the good's display name and simple
 * description, plus its amount for the description.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Caravan Good")]
    public class CaravanGoodMetaRewardModel : MetaRewardModel
    {
        public GoodRef good;
        public LocaText displayName;
        public LocaText description;

        public override string DisplayName => GetText(displayName.key, good.DisplayName, good.good.SimpleDescription);

        public override string Description => GetText(description.key, good.DisplayName, good.good.SimpleDescription,
            good.amount);

        public override Sprite Icon => good.good?.icon;

        public override bool IsPerk => true;

        protected override void OnConsume()
        {
            // Change receives the good's name and the configured amount. The rebuild runs after
            // the content has been updated.
            SO.MetaStateService.Content.caravanGoods.Change(good.Name, good.amount);
            SO.MetaStateService.RebuildEmbarkBonuses();
        }

        public override string GetAmountText() => good.amount.ToString();
    }
}
