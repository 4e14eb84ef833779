/*
 * Adds a common set of world-cycle statistics to each world analytics event before handing it to
 * SendEvent. Subclasses build their own event-specific dictionary and call SendWorldEvent. That
 * method appends the year, fragment counts, preparation points, farthest town distance, game
 * counts and difficulty records, all read from WorldStateService.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Services.Analytics;
using Rendania.WorldMap;

namespace Rendania.Services.World.Analytics
{
    public abstract class BaseWorldAnalytics : InitiableAnalytics
    {

        protected BaseWorldAnalytics(IAnalyticsSender sender) : base(sender) { }

        protected void SendWorldEvent(string eventName, Dictionary<string, object> parameters)
        {
            // Uses Add, so the caller's dictionary is changed in place and must not already hold
            // any of these keys, or Add throws.
            parameters.Add(Year, WorldStateService.Cycle.year);
            parameters.Add(OwnedFragments, WorldStateService.Cycle.sealFragments);
            parameters.Add(TotalFragments, WorldStateService.Cycle.totalSealFragments);
            parameters.Add(PreparationPointsLeft, WorldStateService.CycleEffects.bonusPreparationPoints);
            parameters.Add(FarthestTown, GetFarthestTownDistance());
            parameters.Add(GamesFinishedInCycle, WorldStateService.Cycle.gamesPlayedInCycle);
            parameters.Add(MaxGamesInCycle, WorldStateService.Cycle.yearsInCycle);
            parameters.Add(GamesWonInCycle, WorldStateService.Cycle.gamesWonInCycle);
            parameters.Add(HighestDifficultyWonInCycle, WorldStateService.Cycle.highestDifficultyWonInCycle);
            parameters.Add(LowestDifficultyWonInCycle, WorldStateService.Cycle.lowestDifficultyWonInCycle);
            parameters.Add(NegativeModifiersWon, CountNegativeModifiers());
            // These two report the values stored at cycle start, not the current highest won
            // difficulty.
            parameters.Add(HighestWonDifficulty, WorldStateService.Cycle.cycleStartHighestWonDifficulty);
            parameters.Add(HighestWonDifficultySeal, WorldStateService.Cycle.cycleStartHighestWonSeal);

            SendEvent(eventName, parameters);
        }


        private int CountNegativeModifiers()
        {
            // Counts each finished modifier whose effect is not positive; a modifier listed twice
            // counts twice.
            return WorldStateService.Cycle.finishedModifiers.Count(m => !Settings.GetModifier(m).effect.IsPositive);
        }


        private int GetFarthestTownDistance()
        {
            WorldCityState farthest = WorldStateService.Cities.Values.MaxBy(t => t.field.CubicDistanceToCenter());
            // The distance is recomputed for the chosen city; if MaxBy yields null, the value sent
            // is 0.
            return farthest?.field.CubicDistanceToCenter() ?? 0;
        }


        /// <summary>
        /// These keys are public so other code can refer to the same parameter names.
        /// </summary>
        public const string Year = "year";
        public const string OwnedFragments = "owned_fragments";
        public const string TotalFragments = "total_fragments";
        public const string PreparationPointsLeft = "preparation_points_left";
        public const string FarthestTown = "farthest_town";
        public const string GamesFinishedInCycle = "games_finished_in_cycle";
        public const string MaxGamesInCycle = "max_games_in_cycle";
        public const string GamesWonInCycle = "games_won_in_cycle";
        public const string HighestDifficultyWonInCycle = "highest_diffi_won_in_cycle";
        public const string LowestDifficultyWonInCycle = "lowest_diffi_won_in_cycle";
        public const string NegativeModifiersWon = "negative_modifiers_won";
        public const string HighestWonDifficulty = "highest_won_difficulty";
        public const string HighestWonDifficultySeal = "highest_won_difficulty_seal";
    }
}
