/*
 * Defines an objective that counts discovered glades, optionally only dangerous or forbidden ones.
 * forbiddenOnly is checked before dangerousOnly in every icon, text, count and pick method, so it
 * wins when both flags are set. Progress grows through GladeDiscovered calls. InitState can
 * instead seed the count from discovery stats and mark the order done if it is already met.
 */
using System;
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
    public class GladeDiscoveryLogic : OrderLogic
    {
        public int amount;
        public bool dangerousOnly;
        public bool forbiddenOnly;

        public bool startWithCurrentValue;
        public override OrderLogicType Type => OrderLogicType.GladeDiscovery;
        public override bool Timed => false;
        public override Sprite Icon => GetIcon();
        public override Sprite TypeIcon => null;
        public override string DisplayName => GetDisplayName();
        public override string Description => GetDescription();

        Sprite GetIcon()
        {
            if (forbiddenOnly)
                return Config?.forbiddenGladeDiscoveryIcon;

            if (dangerousOnly)
                return Config?.dangerousGladeDiscoveryIcon;

            return Config?.gladeDiscoveryIcon;
        }

        string GetDisplayName()
        {
            if (forbiddenOnly)
                return Config?.forbiddenGladeDiscoveryName.Text;

            if (dangerousOnly)
                return Config?.dangerousGladeDiscoveryName.Text;

            return Config?.gladeDiscoveryName.Text;
        }

        string GetDescription()
        {
            if (forbiddenOnly)
                return GetText(Config.forbiddenGladeDiscoveryLogicDesc.key, amount);

            if (dangerousOnly)
                return GetText(Config.dangerousGladeDiscoveryLogicDesc.key, amount);

            return GetText(Config.gladeDiscoveryLogicDesc.key, amount);
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            if (forbiddenOnly)
                return GetText(Config.forbiddenGladeDiscoveryObjective.key, GetAmountText(state));

            if (dangerousOnly)
                return GetText(Config.dangerousGladeDiscoveryObjective.key, GetAmountText(state));

            return GetText(Config.gladeDiscoveryObjective.key, GetAmountText(state));
        }

        public override string GetAmountText()
            => amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, amount);

        public override void InitState(ObjectiveState state)
        {
            if (!startWithCurrentValue)
                return;

            // Seeds the count from every glade discovered so far that passes the same filter,
            // instead of starting from zero.
            state.amount = GetInitialAmount();
            state.completed = IsCompleted(state);
        }

        int GetInitialAmount()
        {
            if (forbiddenOnly)
                return StatsService.CountDiscoveredGlades(DangerLevel.Forbidden);

            if (dangerousOnly)
                return StatsService.CountDiscoveredGlades(DangerLevel.Dangerous);

            return StatsService.CountDiscoveredGlades();
        }

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= amount;

        public override void Complete()
        {
        }

        /// <summary>
        /// Adds one per qualifying glade, taking the danger level from GladesService. Each call
        /// counts, so the same glade reported twice counts twice.
        /// </summary>
        public void GladeDiscovered(ObjectiveState state, GladeState glade)
        {
            if (IsDangerousEnough(GladesService.GetDangerLevel(glade)))
                state.amount++;
        }

        /// <summary>
        /// With neither flag, every level passes. With forbiddenOnly, a Dangerous glade is
        /// rejected. With only dangerousOnly, both Dangerous and Forbidden pass.
        /// </summary>
        bool IsDangerousEnough(DangerLevel level)
        {
            if (forbiddenOnly && level < DangerLevel.Forbidden)
                return false;

            if (dangerousOnly && level < DangerLevel.Dangerous)
                return false;

            return true;
        }

        public override bool CanBePicked()
        {
            // With no glade list loaded, the order is allowed without checking the map.
            if (GladesService.Glades == null)
                return true;

            // Requires enough glades on the map at the filtered danger for the target amount to be
            // reachable.
            if (forbiddenOnly)
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Forbidden) >= amount;

            if (dangerousOnly)
                return GladesService.Glades.Count(g => g.dangerLevel >= DangerLevel.Dangerous) >= amount;

            return GladesService.Glades.Count >= amount;
        }
    }
}
