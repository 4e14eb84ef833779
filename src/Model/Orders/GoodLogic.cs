/*
 * Defines a delivery objective for one good. InitState reads the current amount in storage.
 * GoodAdded and GoodRemoved keep state.amount in step by matching the good's name, so progress can
 * fall back below the target. Complete takes the required amount out of storage.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class GoodLogic : OrderLogic
    {
        public GoodRef goodRef;

        public override OrderLogicType Type => OrderLogicType.Good;
        public override bool Timed => false;
        public override Sprite Icon => goodRef?.good?.icon;
        public override Sprite TypeIcon => Config?.deliverGoodsLogicIcon;
        public override string DisplayName => GetText(Config.deliverGoodLogicDesc.key, goodRef.DisplayName, goodRef.amount);
        public override string Description => goodRef.good.Description;
        public override bool HasStoredAmount => true;
        /// <summary>
        /// Reads live storage through StorageService.GetAmount, separate from the tracked
        /// state.amount.
        /// </summary>
        public override int GetStoredAmount => StorageService.GetAmount(goodRef.Name);

        public override string GetAmountText()
            => goodRef.amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, goodRef.amount);

        public override string GetObjectiveText(ObjectiveState state)
            => $"{GetAmountText(state)} {goodRef.DisplayName}";

        public override void InitState(ObjectiveState state)
            => state.amount = StorageService.GetStorage().GetAmount(goodRef.Name);

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= goodRef.amount;

        /// <summary>
        /// Only storage changes here; state.amount is left as it is.
        /// </summary>
        public override void Complete()
            => StorageService.GetStorage().Remove(goodRef.ToGood());

        public void GoodAdded(ObjectiveState state, Good good)
        {
            if (goodRef.Name == good.name)
                state.amount += good.amount;
        }

        public void GoodRemoved(ObjectiveState state, Good good)
        {
            // For example, 10 stored with a target of 8: removing 3 leaves 7, so IsCompleted turns
            // false again.
            if (goodRef.Name == good.name)
                state.amount -= good.amount;
        }

        public override bool CanBePicked()
            => true;
    }
}
