/*
 * Sends a yearly_status event at each new year after the first while the game is not finished. It
 * carries the year, reputation and reputation penalty, villager losses, completed orders, glades,
 * trade value and city score. For every race it also adds the villager count and whether the race
 * counts as abandoned. Nothing is sent until Init subscribes, and that subscription is kept in
 * disposables.
 */
using Rendania.Model;
using Rendania.Model.State;
using System;
using System.Collections.Generic;
using UniRx;

namespace Rendania.Services.Analytics
{
    public class YearlyAnalytics : InitiableAnalytics
    {
        private const string YearlyStatus = "yearly_status";
        private const string Year = "year";
        private const string Reputation = "reputation";
        private const string ReputationPenalty = "reputation_penalty";
        private const string MaxReputationPenalty = "max_reputation_penalty";
        private const string DeadVillagers = "dead_villagers";
        private const string LeftVillagers = "left_villagers";
        private const string CompletedOrders = "completed_orders";
        private const string Glades = "glades";
        private const string TradeValue = "trade_value";
        private const string AbandonPrefix = "_abandoned";
        private const string CityScore = "city_score";
        private const float minRatioToAbandon = 0.05f;
        private const int minVillagersForAbandonCheck = 6;
        GameStats Stats => Serviceable.StateService.Stats;


        public YearlyAnalytics(IAnalyticsSender sender) : base(sender) { }


        public override void Init()
        {
            // Year 1 is filtered out, so the first report comes when year 2 begins.
            Serviceable.CalendarService.OnYearChanged
                .Where(year => year > 1 && !Serviceable.ReputationService.IsGameFinished())
                .Subscribe(OnNewYear)
                .AddTo(disposables);
        }


        void OnNewYear(int year)
        {
            // The year argument is not used; CreateBaseParams reads CalendarService.Year instead.
            SendEvent(YearlyStatus, CreateNewYearParams());
        }


        Dictionary<string, object> CreateNewYearParams()
        {
            var result = CreateBaseParams();
            AddRacesInfo(result);
            return result;
        }


        Dictionary<string, object> CreateBaseParams() => new()
        {
            { Year, Serviceable.CalendarService.Year },
            { Reputation, Serviceable.ReputationService.Reputation.Value },
            { ReputationPenalty, Serviceable.ReputationService.ReputationPenalty.Value },
            { MaxReputationPenalty, Stats.maxReputationPenalty },
            { DeadVillagers, Stats.deadVillagers },
            { LeftVillagers, Stats.leftVillagers },
            { CompletedOrders, Serviceable.OrdersService.CountCompletedOrders() },
            { Glades, Serviceable.StatsService.CountDiscoveredGlades() },
            { TradeValue, Stats.tradeValueInAmbers },
            { CityScore, Serviceable.ProgressScoreService.GetScore() },
        };


        void AddRacesInfo(Dictionary<string, object> dict)
        {
            foreach (RaceModel race in Serviceable.RacesService.Races)
            {
                dict.Add(race.Name, GetAmount(race));
                // Each race adds two keys, its name and its name followed by _abandoned. Race
                // names must differ from each other and from the base keys, or Add throws.
                dict.Add($"{race.Name}{AbandonPrefix}", IsAbandoned(GetAmount(race)));
            }
        }


        int GetAmount(RaceModel race)
        {
            return Serviceable.VillagersService.GetRaceAmount(race.Name);
        }


        bool IsAbandoned(int amount)
        {
            // With six or fewer villagers in total, no race is flagged.
            if (Serviceable.VillagersService.VillagerCount <= minVillagersForAbandonCheck)
            {
                return false;
            }

            if (amount == 0)
            {
                return true;
            }

            float ratio = (float)amount / Serviceable.VillagersService.VillagerCount;
            // Above that size, a race is flagged at 5% of the population or less. Of 40 villagers,
            // 2 (0.05) is flagged and 3 (0.075) is not, and a race with none is always flagged.
            return ratio <= minRatioToAbandon;
        }
    }
}
