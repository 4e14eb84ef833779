/*
 * Defines an objective to discover gladesAmount glades of at least minLevel danger. Each glade
 * counts only while the game time is within `time` seconds of its discovery, so counted glades
 * expire again. minLevel picks the Forbidden, Dangerous or default variant of the icon, name,
 * description and objective text. Update, which InitState also runs, recounts from the
 * discovered-glade stats and stores in complyTime the time left for the first glade that still
 * counts. It then sets completed and complying together. Once completed, Update returns at once,
 * so the result sticks even after the glades leave the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class GladeDiscoveryInTimeLogic : OrderLogic
    {
        public int gladesAmount;
        public float time;
        public DangerLevel minLevel;

        /// <summary>
        /// When false, glades discovered before state.initTime are ignored. When true, earlier
        /// discoveries count too, as long as they are still inside the window.
        /// </summary>
        public bool startWithCurrentValue;
        public override OrderLogicType Type => OrderLogicType.GladeDiscoveryInTime;
        public override bool Timed => false;
        /// <summary>
        /// The type is not Timed but reports IsInTimeLogic. Its window is checked per glade in
        /// ShouldCount, not through accumulated complyTime.
        /// </summary>
        public override bool IsInTimeLogic => true;
        public override Sprite Icon => GetIcon();
        public override Sprite TypeIcon => Config.gladeDiscoveryInTimeLogicIcon;
        public override string DisplayName => GetName();
        public override string Description => GetDescription();

        Sprite GetIcon()
        {
            if (minLevel == DangerLevel.Forbidden)
                return Config?.forbiddenGladeDiscoveryInTimeIcon;

            if (minLevel == DangerLevel.Dangerous)
                return Config?.dangerousGladeDiscoveryInTimeIcon;

            return Config?.gladeDiscoveryInTimeIcon;
        }

        string GetName()
        {
            if (minLevel == DangerLevel.Forbidden)
                return Config?.forbiddenGladeDiscoveryInTimeName.Text;

            if (minLevel == DangerLevel.Dangerous)
                return Config?.dangerousGladeDiscoveryInTimeName.Text;

            return Config?.gladeDiscoveryInTimeName.Text;
        }

        string GetDescription()
        {
            if (minLevel == DangerLevel.Forbidden)
                return GetText(Config.forbiddenGladeDiscoveryLogicInTimeDesc.key, gladesAmount, time);

            if (minLevel == DangerLevel.Dangerous)
                return GetText(Config.dangerousGladeDiscoveryLogicInTimeDesc.key, gladesAmount, time);

            return GetText(Config.gladeDiscoveryLogicInTimeDesc.key, gladesAmount, time);
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            if (minLevel == DangerLevel.Forbidden)
                return GetText(Config.forbiddenGladeDiscoveryInTimeObjective.key, GetFullAmountText(state));

            if (minLevel == DangerLevel.Dangerous)
                return GetText(Config.dangerousGladeDiscoveryInTimeObjective.key, GetFullAmountText(state));

            return GetText(Config.gladeDiscoveryInTimeObjective.key, GetFullAmountText(state));
        }

        public override string GetAmountText()
            => gladesAmount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => GetAmountInTimeText(state, gladesAmount, CalculateTimeLeft(state));

        /// <summary>
        /// Returns the done text once completed. With no counted glades it shows only the range.
        /// Otherwise it appends a minutes-and-seconds timer of complyTime, which here holds the
        /// time left, not the time spent.
        /// </summary>
        string GetFullAmountText(ObjectiveState state)
        {
            if (state.completed)
                return DoneText;

            if (state.amount <= 0)
                return RichTextService.GetRichRangeText(state.amount, gladesAmount);

            // For example, 1 of 2 glades counted with 45 seconds of window left gives the range
            // text followed by a 45-second timer.
            return $"{RichTextService.GetRichRangeText(state.amount, gladesAmount)} {RichTextService.GetMinSecTimer(state.complyTime)}";
        }

        public override void InitState(ObjectiveState state)
            => Update(state);

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= gladesAmount;

        public override void Complete()
        {
        }

        public void Update(ObjectiveState state)
        {
            if (state.completed)
                return;

            state.amount = CountCurrentValue(state);
            // complyTime is reused to hold the seconds left before a counted glade expires; it is
            // 0 when none counts.
            state.complyTime = CalculateTimeLeft(state);
            state.completed = IsCompleted(state);
            // complying simply mirrors completed for this objective.
            state.complying = state.completed;
        }

        int CountCurrentValue(ObjectiveState state)
            => StateService.Stats.gladesDiscovered.Count(g => ShouldCount(state, g));

        /// <summary>
        /// Levels are compared by DangerLevel order. For the window: a glade found at 100 with time
        /// 60 counts until GameTime reaches 160.
        /// </summary>
        bool ShouldCount(ObjectiveState state, GladeDiscoveredState glade)
            => glade.level >= minLevel
            && GameTime <= glade.time + time
            && (startWithCurrentValue || glade.time >= state.initTime);

        /// <summary>
        /// Scans in list order and returns the remaining window of the first glade that still
        /// counts, or 0 if none does. For example, a glade at 100 with time 60 at GameTime 130
        /// gives 30.
        /// </summary>
        float CalculateTimeLeft(ObjectiveState state)
        {
            List<GladeDiscoveredState> glades = StateService.Stats.gladesDiscovered;
            for (var i = 0; i < glades.Count; i++)
            {
                GladeDiscoveredState glade = glades[i];
                if (ShouldCount(state, glade))
                    return glade.time + time - GameTime;
            }

            return 0;
        }

        public override bool CanBePicked()
        {
            // With no glade list loaded, the order is allowed without checking the map.
            if (GladesService.Glades == null)
                return true;

            // Requires the map to hold at least gladesAmount glades at this danger or higher, so
            // the goal can be reached.
            if (minLevel == DangerLevel.Forbidden)
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Forbidden) >= gladesAmount;

            if (minLevel == DangerLevel.Dangerous)
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Dangerous) >= gladesAmount;

            return GladesService.Glades.Count >= gladesAmount;
        }
    }
}
