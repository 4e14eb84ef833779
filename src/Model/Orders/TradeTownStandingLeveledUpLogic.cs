/*
 * Tracks an order objective about trade towns reaching a standing level. InitState seeds the
 * amount with towns already at or above that level. After that, StandingLeveledUp adds one
 * whenever a town lands exactly on the level. Picking requires trade routes to be allowed by
 * effects and meta perks, and at least as many trade towns as the target.
 */
using System;
using System.Linq;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TradeTownStandingLeveledUpLogic : OrderLogic
    {
        public int amount;
        /// <summary>
        /// Standing level each town must reach.
        /// </summary>
        public int standing;

        public override OrderLogicType Type
            => OrderLogicType.TradeTownStandingLeveledUp;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config?.tradeTownStandingLeveledUpIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => GetText(Config.tradeTownStandingLeveledUpLogicName.key);

        public override string Description
            => GetText(Config.tradeTownStandingLeveledUpLogicDesc.key, amount, standing);

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        /// <summary>
        /// Seeding uses at-or-above, so towns already past the level at start still count.
        /// </summary>
        public override void InitState(ObjectiveState state)
        {
            state.amount = CountTradeTownsWithEnoughStanding();
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= amount;
        }

        public override void Complete()
        {
        }

        public void StandingLeveledUp(ObjectiveState state, TradeTownState tradeTown)
        {
            // Exact match means each town adds once when it reaches the level: with standing 2, a
            // rise from 1 to 2 counts and one from 2 to 3 does not.
            if (tradeTown.standingLevel == standing)
            {
                state.amount++;
            }
        }

        public override bool CanBePicked()
        {
            return !EffectsService.AreTradeRoutesBlocked()
                   && MetaPerksService.AreTradeRoutesEnabled()
                   && EnoughTradeTownsExist();
        }

        /// <summary>
        /// Compares the number of existing trade towns with the target count.
        /// </summary>
        private bool EnoughTradeTownsExist()
        {
            return StateService.Trade.tradeTowns.Count >= amount;
        }

        private int CountTradeTownsWithEnoughStanding()
        {
            return StateService.Trade.tradeTowns.Count(t => t.standingLevel >= standing);
        }
    }
}
