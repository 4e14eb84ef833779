/*
 * Tracks an order objective that accumulates reputation gained from one chosen source. Progress
 * lives in the float ObjectiveState.floatAmount. InitState may seed it with the source's total so
 * far, and OnReputationGained adds each matching change. The description names the source through
 * a localized label.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class ReputationGainedFromSourceLogic : OrderLogic
    {
        public ReputationChangeSource source;
        /// <summary>
        /// Target reputation, compared with the unrounded float total.
        /// </summary>
        public int amount;
        public bool startWithCurrentValue;

        public override OrderLogicType Type
            => OrderLogicType.ReputationGainedFromSource;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config.reputationGainedFromSourceIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => Config.reputationGainedFromSourceLogicName.Text;

        public override string Description
            => GetText(Config.reputationGainedFromSourceLogicDesc.key, amount, GetSourceText());

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            // The shown value is floored, so 2.7 gained displays as 2 while completion still
            // checks the float.
            return RichTextService.GetRichRangeText(state.floatAmount.FloorToInt(), amount);
        }

        public override void InitState(ObjectiveState state)
        {
            // Without this flag, the total starts from whatever the state holds and only later
            // gains count.
            if (startWithCurrentValue)
            {
                state.floatAmount = ReputationService.GetReputationGainedFrom(source);
            }
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.floatAmount >= amount;
        }

        public override void Complete()
        {
        }

        public void OnReputationGained(ObjectiveState state, ReputationChange change)
        {
            // Changes from other sources are ignored; a matching change amount is added as given.
            if (change.source == source)
            {
                state.floatAmount += change.amount;
            }
        }

        public override bool CanBePicked()
        {
            return true;
        }

        /// <summary>
        /// Only the Order, Resolve and Relics sources have labels; any other source throws when the
        /// description is built.
        /// </summary>
        private string GetSourceText()
        {
            switch (source)
            {
                case ReputationChangeSource.Order:
                    return GetText("ReputationSource_Orders");
                case ReputationChangeSource.Resolve:
                    return GetText("ReputationSource_Resolve");
                case ReputationChangeSource.Relics:
                    return GetText("ReputationSource_Relics");
                default:
                    throw new NotImplementedException(source.ToString());
            }
        }
    }
}
