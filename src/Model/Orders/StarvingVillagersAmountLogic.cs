/*
 * Tracks an order objective met when at least a given number of villagers are hungry, optionally
 * limited to one race. It does not count events: InitState and Update both recompute the current
 * hungry count from VillagersService, so the value can drop as villagers are fed. The name and
 * description switch to race-specific templates when a race is set.
 */
using System;
using System.Linq;
using Rendania.Characters.Villagers;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class StarvingVillagersAmountLogic : OrderLogic
    {
        /// <summary>
        /// Threshold of villagers hungry at the same time; it is reached when the count is at or
        /// above it.
        /// </summary>
        public int minAmount;
        /// <summary>
        /// Null means villagers of every race count.
        /// </summary>
        [AllowedNull] public RaceModel race;

        public override OrderLogicType Type
            => OrderLogicType.StarvingVillagersAmount;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config.starvingVillagersIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => GetDisplayNameName();

        public override string Description
            => GetDescription();

        private string GetDisplayNameName()
        {
            if (!HasRace())
            {
                return GetText(Config.starvingVillagersName.key);
            }

            return GetText(Config.starvingVillagersByRaceName.key, race.pluralName);
        }

        private string GetDescription()
        {
            if (!HasRace())
            {
                return GetText(Config.starvingVillagersDesc.key, minAmount);
            }
            
            return GetText(Config.starvingVillagersByRaceDesc.key, minAmount, race.pluralName);
        }

        public override string GetAmountText()
        {
            return minAmount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, minAmount);
        }

        public override void InitState(ObjectiveState state)
        {
            state.amount = CalculateAmount();
        }

        /// <summary>
        /// Overwrites rather than accumulates, so progress reflects only the moment of the latest
        /// call.
        /// </summary>
        public void Update(ObjectiveState state)
        {
            state.amount = CalculateAmount();
        }

        private int CalculateAmount()
        {
            if (HasRace())
            {
                // Looks up the race's villager collection by race.Name and counts those reporting
                // IsHungry.
                return VillagersService.Races[race.Name].Count(v => v.IsHungry());
            }

            return VillagersService.Villagers.Values.Count(v => v.IsHungry());
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= minAmount;
        }

        public override void Complete()
        {
        }

        public override bool CanBePicked()
        {
            // Never offered unless the consumption control meta perk is enabled.
            if (!MetaPerksService.IsConsumptionControlEnabled())
            {
                return false;
            }

            // An order limited to one race also needs that race to be present.
            return race == null || RacesService.HasRace(race);
        }

        private bool HasRace()
        {
            return race != null;
        }
    }
}
