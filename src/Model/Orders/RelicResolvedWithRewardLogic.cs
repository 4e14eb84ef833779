/*
 * Counts resolved relics whose chosen decision carries a given decision tag, using the icon and
 * localized texts stored in its own fields. Progress is ObjectiveState.amount. InitState can seed
 * it from the recorded relic resolution stats, and RelicResolved adds one for each later matching
 * resolution. Both paths look up the decision through the relic model for the current difficulty
 * index, so seeding and live counting apply the same tag rule.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class RelicResolvedWithRewardLogic : OrderLogic
    {
        [Range(1, 10)] public int amount;
        /// <summary>
        /// When true, relics resolved before the order started also count toward the target.
        /// </summary>
        public bool startWithCurrentValue;
        public DecisionTag decisionTag;
        public Sprite icon;
        public LocaText displayName;
        public LocaText description;
        public LocaText objectiveText;

        public override OrderLogicType Type
            => OrderLogicType.RelicResolvedWithReward;

        public override bool Timed
            => false;

        public override Sprite Icon
            => icon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => displayName.Text;

        /// <summary>
        /// The decision tag is passed into the template alongside the target count.
        /// </summary>
        public override string Description
            => GetText(description.key, amount, decisionTag);

        public override string GetObjectiveText(ObjectiveState state)
            => GetText(objectiveText.key, GetAmountText(state), decisionTag);

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        public override void InitState(ObjectiveState state)
        {
            if (startWithCurrentValue)
            {
                state.amount = CountCurrentValue();
            }
        }

        /// <summary>
        /// Walks every recorded resolution, loads each relic model from Settings, and counts those
        /// whose decision matches.
        /// </summary>
        private int CountCurrentValue()
        {
            return StateService.Stats.relicsResolved
                .Count(r => ShouldCount(r, Settings.GetRelic(r.model)));
        }

        private bool ShouldCount(RelicResolvedState state, RelicModel model)
        {
            // A negative decision index is rejected before any decision lookup.
            if (state.decisionIndex < 0)
            {
                return false;
            }

            var decision = model.GetDecisionFor(BiomeService.DifficultyIndex, state.decisionIndex);
            // A decision with a null tag never matches, even when decisionTag itself is null.
            return decision.decisionTag != null && decision.decisionTag == decisionTag;
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= amount;
        }

        public override void Complete()
        {
        }

        public void RelicResolved(ObjectiveState state, Relic relic)
        {
            // Same guards as ShouldCount, but reading the live relic's state and model instead of
            // the stored stats.
            if (relic.state.decisionIndex < 0)
            {
                return;
            }

            var decision = relic.model.GetDecisionFor(BiomeService.DifficultyIndex, relic.state.decisionIndex);
            if (decision.decisionTag == null || decision.decisionTag != decisionTag)
            {
                return;
            }

            state.amount++;
        }

        public override bool CanBePicked()
        {
            return true;
        }
    }
}
