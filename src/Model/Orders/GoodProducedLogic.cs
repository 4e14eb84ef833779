/*
 * Defines an objective that counts units of one good produced, fed by production events. When
 * startWithCurrentValue is set, InitState seeds the count with the total already recorded in the
 * stats.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class GoodProducedLogic : OrderLogic
    {
        public GoodRef good;
        /// <summary>
        /// When false, production before the order started is not counted.
        /// </summary>
        public bool startWithCurrentValue;

        public override OrderLogicType Type => OrderLogicType.GoodProduced;
        public override bool Timed => false;
        public override Sprite Icon => good?.Icon;
        public override Sprite TypeIcon => Config?.buildingProductionLogicIcon;
        public override string DisplayName => GetText(Config.goodProducedLogicName.key, good.DisplayName);
        public override string Description => GetText(Config.goodProducedLogicDesc.key, good.DisplayName, good.amount);

        public override string GetAmountText()
            => good.amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, good.amount);

        public override void InitState(ObjectiveState state)
        {
            if (startWithCurrentValue)
                state.amount = StatsService.GetProducedAmount(good.Name);
        }

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= good.amount;

        public override void Complete()
        {
        }

        public void OnAnyProduction(ObjectiveState state, BuildingProductionEvent productionEvent)
        {
            // Events for other goods are ignored; goods are matched by name.
            if (productionEvent.good.name != good.Name)
                return;

            // Adds the produced units, not one per event. For example, target 20, state 15 and an
            // event of 6 give 21, which completes the order.
            state.amount += productionEvent.good.amount;
        }

        public override bool CanBePicked()
            => true;
    }
}
