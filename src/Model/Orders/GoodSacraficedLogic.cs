/*
 * Defines an objective that counts units of one good sacrificed, fed only by GoodSacraficed calls.
 * InitState and Complete do nothing. GetStoredAmount reports the current storage amount, separate
 * from the tracked progress.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class GoodSacraficedLogic : OrderLogic
    {
        public GoodRef good;

        public override OrderLogicType Type => OrderLogicType.GoodSacraficed;
        public override bool Timed => false;
        public override Sprite Icon => good.Icon;
        public override Sprite TypeIcon => Config?.sacraficeGoodsLogicIcon;
        public override string DisplayName => GetText(Config.sacrafuceGoodLogicName.key, good.DisplayName);
        public override string Description => GetText(Config.sacrafuceGoodLogicDesc.key, good.DisplayName, good.amount);
        public override bool HasStoredAmount => true;
        public override int GetStoredAmount => StorageService.GetAmount(good.Name);

        public override string GetAmountText()
            => good.amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, good.amount);

        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= good.amount;

        public override void Complete()
        {
        }

        public void GoodSacraficed(ObjectiveState state, Good good)
        {
            // The parameter shadows the field, so the configured good is reached through
            // this.good. Goods are matched by name.
            if (this.good.Name != good.name)
                return;

            // Adds the sacrificed units. For example, target 10 with two sacrifices of 4 and 6
            // reaches 10 and completes.
            state.amount += good.amount;
        }

        /// <summary>
        /// Not offered while the hearth sacrifice block effect is active.
        /// </summary>
        public override bool CanBePicked()
            => !EffectsService.IsHearthSacrificeBlocked.Value;
    }
}
