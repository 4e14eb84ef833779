/*
 * Tracks an order objective met by resolving a number of relics at or above a danger level, where
 * each relic counts only for a limited time after its resolution. Progress is recomputed from the
 * stored resolution stats: InitState and Update both rebuild the amount, remaining time and
 * completion flags through ShouldCount. Because the window slides with GameTime, the amount can
 * fall as old resolutions expire. This lasts until the state is marked completed, after which
 * Update freezes it. Texts and icons pick Forbidden, Dangerous or default entries from Config.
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
    public class RelicsResolvedInTimeLogic : OrderLogic
    {
        public int relicsAmount;
        /// <summary>
        /// Seconds of game time that a resolved relic keeps counting after its resolution.
        /// </summary>
        public float time;
        public DangerLevel minLevel;
        /// <summary>
        /// When false, only resolutions at or after the state's initTime count.
        /// </summary>
        public bool startWithCurrentValue;

        public override OrderLogicType Type
            => OrderLogicType.RelicsResolvedInTime;

        /// <summary>
        /// Reports not Timed while IsInTimeLogic is true; the time limit is applied per relic
        /// inside ShouldCount.
        /// </summary>
        public override bool Timed
            => false;

        public override bool IsInTimeLogic
            => true;

        public override Sprite Icon
            => GetIcon();

        public override Sprite TypeIcon
            => Config.relicsResolvedInTimeLogicIcon;

        public override string DisplayName
            => GetName();

        public override string Description
            => GetDescription();


        private Sprite GetIcon()
        {
            if (minLevel == DangerLevel.Forbidden)
            {
                return Config?.forbiddenRelicsResolvedInTimeIcon;
            }

            if (minLevel == DangerLevel.Dangerous)
            {
                return Config?.dangerousRelicsResolvedInTimeIcon;
            }

            return Config?.relicsResolvedInTimeIcon;
        }

        private string GetName()
        {
            if (minLevel == DangerLevel.Forbidden)
            {
                return Config?.forbiddenRelicsResolvedInTimeName.Text;
            }

            if (minLevel == DangerLevel.Dangerous)
            {
                return Config?.dangerousRelicsResolvedInTimeName.Text;
            }

            return Config?.relicsResolvedInTimeName.Text;
        }

        private string GetDescription()
        {
            if (minLevel == DangerLevel.Forbidden)
            {
                return GetText(Config.forbiddenRelicsResolvedLogicInTimeDesc.key, relicsAmount, time);
            }

            if (minLevel == DangerLevel.Dangerous)
            {
                return GetText(Config.dangerousRelicsResolvedLogicInTimeDesc.key, relicsAmount, time);
            }
            return GetText(Config.relicsResolvedLogicInTimeDesc.key, relicsAmount, time);
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            if (minLevel == DangerLevel.Forbidden)
            {
                return GetText(Config.forbiddenRelicsResolvedInTimeObjective.key, GetFullAmountText(state));
            }

            if (minLevel == DangerLevel.Dangerous)
            {
                return GetText(Config.dangerousRelicsResolvedInTimeObjective.key, GetFullAmountText(state));
            }

            return GetText(Config.relicsResolvedInTimeObjective.key, GetFullAmountText(state));
        }

        public override string GetAmountText()
        {
            return relicsAmount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return GetAmountInTimeText(state, relicsAmount, CalculateTimeLeft(state));
        }

        /// <summary>
        /// Has three forms: the done text once completed, the bare progress range while nothing
        /// counts, and the range plus the remaining timer otherwise.
        /// </summary>
        private string GetFullAmountText(ObjectiveState state)
        {
            if (state.completed)
            {
                return DoneText;
            }

            if (state.amount <= 0)
            {
                return RichTextService.GetRichRangeText(state.amount, relicsAmount);
            }

            return $"{RichTextService.GetRichRangeText(state.amount, relicsAmount)} {RichTextService.GetMinSecTimer(state.complyTime)}";
        }

        public override void InitState(ObjectiveState state)
        {
            Update(state);
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= relicsAmount;
        }

        public override void Complete()
        {
        }

        /// <summary>
        /// Must be called repeatedly to keep progress current; complying is always set equal to
        /// completed.
        /// </summary>
        public void Update(ObjectiveState state)
        {
            // Once the state is completed, later calls return early, so expiring relics cannot
            // undo the result.
            if (state.completed)
            {
                return;
            }

            state.amount = CountCurrentValue(state);
            state.complyTime = CalculateTimeLeft(state);
            state.completed = IsCompleted(state);
            state.complying = state.completed;
        }

        private int CountCurrentValue(ObjectiveState state)
        {
            return StateService.Stats.relicsResolved.Count(g => ShouldCount(state, g));
        }

        /// <summary>
        /// All three conditions must hold. Example: a relic resolved at 100 with time 60 still
        /// counts while GameTime is at most 160.
        /// </summary>
        private bool ShouldCount(ObjectiveState state, RelicResolvedState relicResolved)
        {
            return Settings.GetRelic(relicResolved.model).dangerLevel >= minLevel
                   && GameTime <= relicResolved.time + time
                   && (startWithCurrentValue || relicResolved.time >= state.initTime);
        }

        /// <summary>
        /// Returns the window left for the first counting entry in list order, or 0 when none
        /// counts. Example: resolved at 100, time 60 and GameTime 130 gives 30.
        /// </summary>
        private float CalculateTimeLeft(ObjectiveState state)
        {
            var relicResolved = StateService.Stats.relicsResolved;
            for (var i = 0; i < relicResolved.Count; i++)
            {
                if (ShouldCount(state, relicResolved[i]))
                {
                    return relicResolved[i].time + time - GameTime;
                }
            }

            return 0f;
        }

        /// <summary>
        /// With no glades known, picking is allowed. Otherwise enough glades at the required danger
        /// must exist; for example, relicsAmount 3 with only two glades at Dangerous or above
        /// blocks a Dangerous order.
        /// </summary>
        public override bool CanBePicked()
        {
            if (GladesService.Glades == null)
            {
                return true;
            }

            if (minLevel == DangerLevel.Forbidden)
            {
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Forbidden) >= relicsAmount;
            }
            
            if (minLevel == DangerLevel.Dangerous)
            {
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Dangerous) >= relicsAmount;
            }

            // Any level other than Forbidden and Dangerous counts every glade.
            return GladesService.Glades.Count >= relicsAmount;
        }
    }
}
