/*
 * Tracks which chat users belong to each faction team, and prunes the teams against Twitch's list
 * of current chatters. A one-second tick refreshes that list while the chat is active and the
 * configured interval has passed. After each successful fetch, any team member missing from the
 * list is removed, unless they registered within chattersInitialKickDelay. Teams are keyed by
 * Settings.twitchFactions and filled in OnLoading, so GetTeamFor throws for any other faction.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch
{
    public class TwitchChattersService : Service, ITwitchChattersService
    {
        private TwitchConfig Config => Settings.twitchConfig;

        List<string> allChatters = new List<string>();
        /// <summary>
        /// The time each user last registered, taken from TimeService.Time. It is used only for the
        /// grace period before pruning.
        /// </summary>
        Dictionary<string, long> joinTimes = new Dictionary<string, long>();
        Dictionary<TwitchFactionModel, List<string>> teams = new Dictionary<TwitchFactionModel, List<string>>();
        /// <summary>
        /// Prevents overlapping fetches, because the tick fires every second while a fetch may take
        /// longer.
        /// </summary>
        bool isUpdating = false;
        long lastUsersCheck = 0;

        protected override UniTask OnLoading()
        {
            PrepareTeamsMap();
            PrepareForEvents();

            return base.OnLoading();
        }

        private void PrepareTeamsMap()
        {
            foreach (var faction in Settings.twitchFactions)
            {
                teams.Add(faction, new List<string>());
            }
        }

        private void PrepareForEvents()
        {
            RXService.Interval(1f)
                .Subscribe(_ => CheckForUpdate())
                .AddTo(destroyDisposables);
        }

        public List<string> GetTeamFor(TwitchFactionModel faction)
        {
            return teams[faction];
        }

        public bool IsInTeam(string user, TwitchFactionModel faction)
        {
            return GetTeamFor(faction).Contains(user);
        }

        public bool IsInAnyTeam(string user)
        {
            return teams.Values.Any(list => list.Contains(user));
        }

        public void Unregister(string user)
        {
            foreach (var team in teams.Values)
            {
                team.Remove(user);
            }

            joinTimes.Remove(user);
        }

        /// <summary>
        /// Checks only this faction, so a user already in another team ends up in both unless
        /// Unregister runs first. Each registration restarts the user's grace period.
        /// </summary>
        public void RegisterTo(string user, TwitchFactionModel faction)
        {
            if (IsInTeam(user, faction))
            {
                return;
            }

            GetTeamFor(faction).Add(user);
            joinTimes[user] = TimeService.Time;
        }

        private bool ShouldUpdateChatters()
        {
            return !isUpdating && TimeService.Time > lastUsersCheck + Config.chattersUpdateIntervalMs;
        }

        private async UniTask UpdateChatters()
        {
            Assert.IsFalse(isUpdating);

            isUpdating = true;

            // If the fetch throws, isUpdating is still cleared so the next refresh starts after the
            // usual interval.
            try
            {
                var chatters = await GetAllChatters();
                allChatters = chatters;
            }
            finally
            {
                lastUsersCheck = TimeService.Time;
                isUpdating = false;
            }
            // Reached only when the fetch succeeded; a throw skips pruning for this round.
            ValidateTeams();
        }

        private void ValidateTeams()
        {
            foreach (var faction in Settings.twitchFactions)
            {
                var team = GetTeamFor(faction);

                // Walks backwards so that RemoveAt does not shift entries not yet visited.
                for (int i = team.Count - 1; i >= 0; i--)
                {
                    if (!allChatters.Contains(team[i]) && !DidUserJoinedRecently(team[i]))
                    {
                        team.RemoveAt(i);
                    }
                }
            }
        }

        private bool DidUserJoinedRecently(string user)
        {
            // Example: a user who joined at time 1000 with a delay of 500 is kept while missing
            // from the chatter list until the time reaches 1500.
            return joinTimes.ContainsKey(user)
                   && TimeService.Time < joinTimes[user] + Config.chattersInitialKickDelay;
        }

        private async UniTask<List<string>> GetAllChatters()
        {
            var twitchChatters = await TwitchService.GetAllChatters();
            return twitchChatters.Select(c => c.login).ToList();
        }

        private void CheckForUpdate()
        {
            if (!IsChatActive())
            {
                return;
            }

            if (ShouldUpdateChatters())
            {
                UpdateChatters().Forget();
            }
        }

        private bool IsChatActive()
        {
            return TwitchChatService.IsChatActive();
        }
    }
}
