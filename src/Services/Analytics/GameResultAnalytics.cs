/*
 * Sends game_finished at the end of a game with its result (won, lost or abandoned). It carries a
 * snapshot of year, reputation penalty, villager deaths and departures, completed orders,
 * discovered glades and trade value, read at call time from the game services and GameStats. A
 * completed game in a tutorial biome also reports the tutorial result through the funnel
 * analytics.
 */
using Rendania.Model.State;

namespace Rendania.Services.Analytics
{
    public class GameResultAnalytics : BaseAnalytics
    {
        public static string GameFinished = "game_finished";
        public static string Result = "result";
        public static string Won = "won";
        public static string Lost = "lost";
        public static string Abandoned = "abandoned";

        const string Year = "year";
        const string ReputationPenalty = "reputation_penalty";
        const string MaxReputationPenalty = "max_reputation_penalty";
        const string DeadVillagers = "dead_villagers";
        const string LeftVillagers = "left_villagers";
        const string CompletedOrders = "completed_orders";
        const string Glades = "glades";
        const string TradeValue = "trade_value";
        GameStats Stats => Serviceable.StateService.Stats;


        public GameResultAnalytics(IAnalyticsSender sender) : base(sender) { }


        public void GameCompleted(bool won)
        {
            // The result parameter holds the string won or lost, not a bool.
            SendEvent(GameFinished,
                new()
                {
                    { Result, won ? Won : Lost },
                    { Year, Serviceable.CalendarService.Year },
                    { ReputationPenalty, Serviceable.ReputationService.ReputationPenalty.Value },
                    { MaxReputationPenalty, Stats.maxReputationPenalty },
                    { DeadVillagers, Stats.deadVillagers },
                    { LeftVillagers, Stats.leftVillagers },
                    { CompletedOrders, Serviceable.OrdersService.CountCompletedOrders() },
                    { Glades, Serviceable.StatsService.CountDiscoveredGlades() },
                    { TradeValue, Stats.tradeValueInAmbers },
                });

            // Runs after game_finished, so the funnel's tutorial result always follows the full
            // stats event.
            SendTutorialEvent(won);
        }


        /// <summary>
        /// Abandoning sends game_finished once, with full stats and the result abandoned.
        /// </summary>
        public void GameAbandoned()
        {
            // The payload matches GameCompleted, but nothing follows it, so an abandoned tutorial
            // sends no tutorial result.
            SendEvent(GameFinished,
                new()
                {
                    { Result, Abandoned },
                    { Year, Serviceable.CalendarService.Year },
                    { ReputationPenalty, Serviceable.ReputationService.ReputationPenalty.Value },
                    { MaxReputationPenalty, Stats.maxReputationPenalty },
                    { DeadVillagers, Stats.deadVillagers },
                    { LeftVillagers, Stats.leftVillagers },
                    { CompletedOrders, Serviceable.OrdersService.CountCompletedOrders() },
                    { Glades, Serviceable.StatsService.CountDiscoveredGlades() },
                    { TradeValue, Stats.tradeValueInAmbers },
                });
        }


        void SendTutorialEvent(bool won)
        {
            // IsAnyTutorial keeps regular biomes away from TutorialResult, which then picks the
            // first or the second tutorial event.
            if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
            {
                Serviceable.AnalyticsService.Funnel.TutorialResult(Serviceable.Biome, won);
            }
        }
    }
}
