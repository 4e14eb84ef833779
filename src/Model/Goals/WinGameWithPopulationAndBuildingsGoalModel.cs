/*
 * A goal that is met by winning a game on sufficient difficulty while the settlement holds a set
 * population and at least the listed count of each building. The population can be of one race or
 * of all villagers. GameFinished checks all of this when the game ends and raises state.amount to
 * 1, which completes the goal, so progress reads 0/1 or 1/1. The description lists the buildings
 * as "amount x name" pairs separated by commas.
 */
using System;
using System.Text;
using Rendania.Buildings;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Goals
{
    [CreateAssetMenu(menuName = "Rendania/Goals/Win Game With Population And Buildings")]
    public class WinGameWithPopulationAndBuildingsGoalModel : GoalModel
    {
        [AllowedNull] public RaceModel race;
        public int populationAmount;
        public BuildingAmount[] buildings;

        [Serializable]
        public class BuildingAmount
        {
            public BuildingModel building;
            /// <summary>
            /// An optional second building whose count is added to the main building's count, so
            /// either kind can fill the requirement.
            /// </summary>
            [AllowedNull] public BuildingModel substitute;
            public int amount;
        }

        protected override string GetDescriptionInfo
            => "{0} - race name, {1} - population amount, {2} - buildings text, {3} - difficulty";

        protected override string GetDescription()
            => GetText(
                description.key,
                race?.pluralName,
                populationAmount,
                GetBuildingsText(),
                GetDifficultyName()
            );

        string GetBuildingsText()
        {
            var sb = new StringBuilder();
            // An empty buildings array yields an empty string, because Last() is only reached
            // inside the loop.
            foreach (var ba in buildings)
            {
                sb.Append(ba.amount);
                sb.Append(" x ");
                sb.Append(ba.building.displayName);
                // This compares by reference against the last element, so no separator follows the
                // final entry.
                if (ba != buildings.Last())
                    sb.Append(", ");
            }

            return sb.ToString();
        }

        public override float GetMetaProgress(GoalState state)
            => state.amount / 1f;

        public override string GetMetaProgressText(GoalState state)
            => $"{state.amount}/1";

        /// <summary>
        /// No in-game count is shown; the text is null whenever the difficulty is sufficient.
        /// </summary>
        public override string GetGameProgressText(GoalState state)
            => !IsSufficientDifficulty()
                ? GetNAText()
                : null;

        public override bool IsCompleted(GoalState state)
            => state.amount >= 1;

        public override void GameFinished(GoalState state, bool hasWon)
        {
            if (state.completed || !hasWon)
                return;

            if (!IsSufficientDifficulty())
                return;

            if (!HasEverything())
                return;

            state.amount++;
            state.completed = IsCompleted(state);
        }

        bool HasEverything()
            => HasPopulation() && HasAllBuildings();

        bool HasPopulation()
        {
            // With no race set, every villager counts; otherwise only that race's count counts,
            // looked up by the race's name.
            if (race == null)
                return SO.VillagersService.VillagerCount >= populationAmount;

            return SO.VillagersService.GetRaceAmount(race.Name) >= populationAmount;
        }

        bool HasAllBuildings()
        {
            // Stops at the first building that falls short of its amount; an empty array passes.
            foreach (var ba in buildings)
            {
                if (GetAmount(ba) < ba.amount)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Example: a requirement of 2, with 1 main building and 1 substitute standing, gives 1 + 1
        /// = 2, which passes.
        /// </summary>
        int GetAmount(BuildingAmount ba)
            => SO.BuildingsService.GetBuildingAmount(ba.building, false)
               + (ba.substitute == null
                   ? 0
                   : SO.BuildingsService.GetBuildingAmount(ba.substitute, false)
                 );
    }
}
