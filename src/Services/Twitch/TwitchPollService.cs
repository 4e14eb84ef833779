/*
 * Runs Twitch polls that let viewers choose among the options of an in-game pick. CanStartPollFor
 * requires usable polls, an active poll mode for the pick type, at least two options and no
 * existing poll. StartPoolFor then records a local poll keyed by the pick's Id and asks the Twitch
 * service to create it. A repeating slow update finds in-progress polls past their end time and
 * fetches each one's results once. CanPick then allows only winning options, or any option when no
 * poll is required.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch
{
    public class TwitchPollService : Service, ITwitchPollService
    {
        /// <summary>
        /// Holds one poll per pick Id. A second Add for the same Id would throw, and the
        /// HavePollFor check in CanStartPollFor prevents it.
        /// </summary>
        private Dictionary<int, TwitchPoll> polls = new();

        private TwitchConfig Config => Serviceable.Settings.twitchConfig;

        // NOTE: LIFECYCLES ---------------------------------------------------

        protected override UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            // Polls are checked on this interval, not every frame, so a due poll is fetched on the
            // first tick after its end time.
            Serviceable.RXService.Interval(.1f).Subscribe(_ => SlowUpdate()).AddTo(destroyDisposables);
        }

        // NOTE: API ----------------------------------------------------------

        public bool CanStartPollFor(IPickState pick)
        {
            if (!IsPollSystemActive()) return false;
            if (GetMode(pick) == TwitchPollMode.Inactive) return false;
            if (pick.OptionsAmount <= 1) return false;
            return !HavePollFor(pick);
        }

        private TwitchPollMode GetMode(IPickState pick)
        {
            // Each pick type has its own poll-mode preference. Any other type throws
            // NotImplementedException, and so do GetPollTitle and StateOptionToPollChoice.
            return pick.Type switch
            {
                PickStateType.Effect => Serviceable.TwitchPrefsService.CornerstonesPollMode.Value,
                PickStateType.Building => Serviceable.TwitchPrefsService.BlueprintsPollMode.Value,
                PickStateType.Order => Serviceable.TwitchPrefsService.OrdersPollMode.Value,
                PickStateType.Newcomers => Serviceable.TwitchPrefsService.NewcomersPollMode.Value,
                PickStateType.Caravan => Serviceable.TwitchPrefsService.CaravanPollMode.Value,
                _ => throw new NotImplementedException(pick.Type.ToString()),
            };
        }

        public async UniTask StartPoolFor(IPickState pick, string[] options)
        {
            Assert.IsNotNull(pick);
            Assert.IsTrue(CanStartPollFor(pick));

            if (Config.ShouldLogInfo())
                Log.Info($"[TW][POLL] Start {pick.Type} pool {pick.Id}");

            // The poll is stored in Creating phase before the await. HavePollFor is therefore
            // already true while the request runs, and a second start for the same pick fails the
            // assertion.
            var poll = CreateNewPoll(pick);
            polls.Add(pick.Id, poll);

            var response = await Serviceable.TwitchService.CreatePoll(GetPollTitle(pick), CreateOptionsFor(pick, options), GetPollSecDuration());

            poll.twitchId = response.id;
            // Both times are converted to TimeService milliseconds so they can be compared with
            // TimeService.Time. The end is the server start plus the duration the server reports.
            poll.startTime = Serviceable.TimeService.DateTimeToMs(response.startDate);
            poll.endTime = Serviceable.TimeService.DateTimeToMs(response.startDate + TimeSpan.FromSeconds(response.secondsDuration));
            poll.phase = TwitchPollPhase.InProgress;

            if (Config.ShouldLogInfo())
                Log.Info($"[TW][POLL] Poll {pick.Id} with server start time {response.startDate} will finish at {ToDisplayTime(poll.endTime)}");
        }

        private DateTime ToDisplayTime(long timestamp)
        {
            return Serviceable.TimeService.MsToDateTime(timestamp);
        }

        private string GetPollTitle(IPickState pick)
        {
            return pick.Type switch
            {
                PickStateType.Effect => GetTextByFlag(Config.rewardsPickPollTitle.key, ShouldUseDefaultLoca()),
                PickStateType.Building => GetTextByFlag(Config.blueprintsPickPollTitle.key, ShouldUseDefaultLoca()),
                PickStateType.Order => GetTextByFlag(Config.ordersPickPollTitle.key, ShouldUseDefaultLoca()),
                PickStateType.Newcomers => GetTextByFlag(Config.newcomersPickPollTitle.key, ShouldUseDefaultLoca()),
                PickStateType.Caravan => GetTextByFlag(Config.caravanPickPollTitle.key, ShouldUseDefaultLoca()),
                _ => throw new NotImplementedException(pick.Type.ToString()),
            };
        }

        private bool ShouldUseDefaultLoca()
        {
            return !Serviceable.TwitchPrefsService.LocalizeChatCommands.Value;
        }

        private string[] CreateOptionsFor(IPickState pick, string[] options)
        {
            // Options are mapped in order, so choice i in the result matches options[i]; CanPick
            // relies on this through its index.
            return options.Select(o => StateOptionToPollChoice(pick, o)).ToArray();
        }

        private string StateOptionToPollChoice(IPickState state, string option)
        {
            return state.Type switch
            {
                PickStateType.Effect => GetTextByFlag(Serviceable.Settings.GetEffect(option).DisplayNameKey, ShouldUseDefaultLoca()),
                PickStateType.Building => GetTextByFlag(Serviceable.Settings.GetBuilding(option).displayName.key, ShouldUseDefaultLoca()),
                PickStateType.Order => GetTextByFlag(Serviceable.Settings.GetOrder(option).displayName.key, ShouldUseDefaultLoca()),
                PickStateType.Newcomers => GetTextByFlag(Config.newcomersPickPollOption.key, ShouldUseDefaultLoca(), option),
                PickStateType.Caravan => GetTextByFlag(Config.caravanPickPollOption.key, ShouldUseDefaultLoca(), option),
                _ => throw new NotImplementedException(state.Type.ToString()),
            };
        }
        
        private TwitchPoll CreateNewPoll(IPickState pick)
        {
            return new TwitchPoll()
            {
                pickTimestamp = pick.Id,
                phase = TwitchPollPhase.Creating,
            };
        }

        public bool CanPick(IPickState pick, int index)
        {
            // With no poll required, every index may be picked. Otherwise picking waits for
            // results, and then only winning indices pass.
            if (!IsPollRequired(pick)) return true;
            return HaveResultsFor(pick) && IsWinner(GetPollFor(pick), index);
        }

        private bool IsPollRequired(IPickState pick)
        {
            if (!IsPollSystemActive()) return false;

            var mode = GetMode(pick);

            if (mode == TwitchPollMode.Inactive) return false;
            // In Automatic mode a poll is required even before one exists, so picks stay blocked
            // until a poll is started and finished. In the other active modes, only a poll that
            // has been started blocks picking.
            return mode == TwitchPollMode.Automatic || HavePollFor(pick);
        }

        private bool IsWinner(TwitchPoll poll, int index)
        {
            Assert.IsTrue(poll.result.choices.Length > index, $"[TW] There are only {poll.result.choices.Length} and requested index is {index}!");

            // Ties all win. With vote sums 3, 5 and 5, indices 1 and 2 both return true; if every
            // sum is 0, maxVotes stays 0 and every index wins.
            var maxVotes = 0;
            foreach (var choice in poll.result.choices) 
            {
                var votes = SumVotes(choice);
                if (votes > maxVotes) maxVotes = votes;
            }

            return SumVotes(poll.result.choices[index]) == maxVotes;
        }

        private int SumVotes(TwitchPollChoiceData choice)
        {
            // Regular, bits and channel-points votes count equally.
            return choice.votes + choice.bitsVotes + choice.channelPointsVotes;
        }

        private bool IsIntegrationActive()
        {
            return Serviceable.TwitchService.IsActive() && !IsAnyTutorial();
        }

        private bool IsAnyTutorial()
        {
            return Serviceable.IsGameActive ? Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome) : Serviceable.TutorialService.IsActive();
        }

        public bool HavePollFor(IPickState pick)
        {
            return polls.ContainsKey(pick.Id);
        }

        private bool HaveResultsFor(IPickState pick)
        {
            return HavePollFor(pick) && GetPollFor(pick).HaveResult();
        }

        private TwitchPoll GetPollFor(IPickState pick)
        {
            return polls[pick.Id];
        }

        private void SlowUpdate()
        {
            foreach (var poll in polls.Values) UpdatePoll(poll);
        }

        private void UpdatePoll(TwitchPoll poll)
        {
            // Polls still Creating, already fetching or Done are skipped.
            if (poll.phase != TwitchPollPhase.InProgress) return;
            if (!ShouldCheckPoll(poll)) return;

            CheckForResult(poll).Forget();
        }

        private bool ShouldCheckPoll(TwitchPoll poll)
        {
            return Serviceable.TimeService.Time > poll.endTime;
        }

        private async UniTask CheckForResult(TwitchPoll poll)
        {
            Assert.IsTrue(poll.phase == TwitchPollPhase.InProgress);

            // The phase changes before the await, so later slow updates skip this poll while the
            // status request is pending and its results are fetched only once.
            poll.phase = TwitchPollPhase.ObtainingResults;

            if (Config.ShouldLogDebug()) Log.Info($"[TW][POLL] Time to check results for {ToDisplayTime(poll.pickTimestamp)}");

            poll.result = await Serviceable.TwitchService.GetPollStatus(poll.twitchId);

            // With the local server, the fetched vote counts are replaced by values from
            // RNG.Int(0, 10).
            if (IsLocalServer())
            {
                MockResult(poll.result);
            }

            poll.phase = TwitchPollPhase.Done;
        }

        private bool IsLocalServer()
        {
            return Config.UseLocalServer;
        }

        private void MockResult(TwitchPollData result)
        {
            foreach (var choice in result.choices) choice.votes = RNG.Int(0, 10);
        }

        public int GetPollSecDuration()
        {
            return Serviceable.TwitchPrefsService.PollsSecDuration.Value;
        }

        public float GetPollProgressFor(IPickState pick)
        {
            if (!HavePollFor(pick)) return 0;

            var poll = GetPollFor(pick);
            // Gives the fraction of time remaining. Start 0, end 60000 and time 15000 give 45000 /
            // 60000 = 0.75, falling to 0 at the end time. While both times are still 0, total is 0
            // and the clamped result is 0 for any positive time.
            var total = poll.endTime - poll.startTime;

            return Mathf.Clamp01((float)(poll.endTime - Serviceable.TimeService.Time) / total);
        }

        public TwitchPollPhase GetPhaseFor(IPickState pick)
        {
            if (!HavePollFor(pick)) return TwitchPollPhase.None;
            return GetPollFor(pick).phase;
        }

        public bool IsPollSystemActive()
        {
            if (!IsIntegrationActive()) return false;
            if (!Serviceable.TwitchService.CanUsePolls()) return false;
            return true;
        }

        public bool AnyPollActive()
        {
            // True while any stored poll has not reached Done.
            return polls.Values.Any(p => p.phase != TwitchPollPhase.Done);
        }

        // NOTE: POLL CLASS ---------------------------------------------------

        public class TwitchPoll
        {
            /// <summary>
            /// Holds the pick's Id, which the debug log in CheckForResult formats as a time.
            /// </summary>
            public long pickTimestamp;
            /// <summary>
            /// startTime and endTime stay 0 until StartPoolFor receives the server response.
            /// </summary>
            public long startTime;
            public long endTime;
            public TwitchPollPhase phase;
            public string twitchId;
            public TwitchPollData result;

            /// <summary>
            /// False until CheckForResult stores the fetched status.
            /// </summary>
            public bool HaveResult()
            {
                return result != null;
            }
        }
    }
}
