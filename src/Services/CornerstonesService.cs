/*
 * Handles cornerstone picks: each choice offers a few effect options, generated from season
 * rewards as the game calendar reaches their dates. Pending picks live in gameplay state, and the
 * first one in the list is the pick shown to the player. Once loading is complete, a one-second
 * interval creates a pick only while none is pending. Picking or declining removes the current
 * pick and applies the chosen effect, or stores the decline good. Rerolls regenerate the options
 * from a bumped seed and exclude options already offered. Extra picks can also be granted on
 * request and do not advance the last pick date.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using UnityEngine.Assertions;
using UniRx;
using UnityEngine;

namespace Rendania.Services {
    public class CornerstonesService : GameService, ICornerstonesService {

        public Subject<Unit> OnPicksChanged { get; } = new();
        public Subject<EffectModel> OnRewardsPicked { get; } = new();
        public Subject<Unit> OnReroll { get; } = new();

        /// <summary>
        /// This list is part of gameplay state, so pending picks are stored there with the rest of
        /// that state.
        /// </summary>
        List<RewardPickState> Picks => Serviceable.StateService.Gameplay.currentCornerstonePicks;

        protected override UniTask OnLoading() {
            Serviceable.GameServices.AddLoadingCallback(PrepareUpdate);
            return base.OnLoading();
        }

        void PrepareUpdate() {
            Serviceable.RXService.Interval(1f, true)
                .Subscribe(_ => CheckForRewards())
                .AddTo(destroyDisposables);
        }

        void CheckForRewards() {
            // At most one pick is generated per tick, and only while none is pending.
            if (GetCurrentPick() != null) {
                return;
            }

            var reward = FindRewardsFor(Serviceable.CalendarService.GameDate);
            if (reward != null) {
                GenerateRewardsFor(reward, null, false);
            }
        }

        public RewardPickState GetCurrentPick() {
            return Picks.FirstOrDefault();
        }

        SeasonRewardModel FindRewardsFor(GameDate date, bool isExtra = false) {
            foreach (var r in Serviceable.Biome.seasons.SeasonRewards) {
                if (ShouldGeneratePickFor(r, date, isExtra)) {
                    return r;
                }
            }

            return null;
        }

        bool ShouldGeneratePickFor(SeasonRewardModel model, GameDate date, bool isExtra) {
            // A regular reward qualifies once its date has come and it is later than the last
            // regular pick's date, so a reward already picked is not offered again. Extra requests
            // skip the second condition.
            return date >= model.Date && (isExtra || model.Date > Serviceable.StateService.Gameplay.lastCornerstonePickDate);
        }

        void GenerateRewardsFor(SeasonRewardModel model, string viewConfiguration, bool isExtra) {
            Log.Info(
                $"[Cor] Generate{GetExtraLogSufix(isExtra)} cornerstones for {Serviceable.CalendarService.Year} {Serviceable.CalendarService.Season} {Serviceable.CalendarService.Quarter} " +
                $"with model {model.year} {model.season} {model.quarter}");
            Picks.Add(CreatePick(model, new(), viewConfiguration, isExtra));
            OnPicksChanged.OnNext();
        }

        string GetExtraLogSufix(bool isExtra) {
            return isExtra ? " EXTRA" : "";
        }

        public void GrantExtraPick(int year, string viewConfiguration) {
            GetAllCurrentOptions();
            // Takes the first season reward with a matching year. If none matches, an error is
            // logged and a random season reward is used.
            var r = Serviceable.Biome.seasons.SeasonRewards.Find(srm => srm.year == year);
            if (r == null) {
                Log.Error($"[Coe] Can't grant extra pick for {year}!");
                r = Serviceable.Biome.seasons.SeasonRewards.RandomElement();
            }

            GenerateRewardsFor(r, viewConfiguration, true);
        }

        List<EffectModel> GetAllCurrentOptions() {
            // Gathers the option names of every pending pick, resolves each to its effect, and
            // removes duplicates.
            return Picks
                .SelectMany(p => p.options)
                .Select(Serviceable.Settings.GetEffect)
                .Distinct()
                .ToList();
        }

        RewardPickState CreatePick(SeasonRewardModel model, List<EffectModel> toExclude, string viewConfiguration,
            bool isExtra) {
            // The seed is stored on the pick, so its options can be regenerated deterministically
            // and shifted by a reroll.
            var seed = RNG.Int();
            return new() {
                seed = seed,
                id = Serviceable.TwitchService.GetUniqueTwitchId(),
                options = GenerateRewards(model, seed, toExclude),
                isExtra = isExtra,
                viewConfiguration = viewConfiguration,
                date = new() {year = model.year, season = model.season, quarter = model.quarter}
            };
        }

        List<string> GenerateRewards(SeasonRewardModel model, int seed, List<EffectModel> toExclude) {
            Assert.IsNotNull(model);
            // The option count is a random draw from the table's amounts plus the bonus stored in
            // effects state. MetaPerksService then adjusts it.
            int amount = Serviceable.MetaPerksService.GetSeasonRewardsAmount(
                model.effectsTable.amounts.Random() + Serviceable.StateService.Effects.bonusSeasonalRewardsOptions
            );
            // The weighted draw skips the excluded effects and returns names only.
            return model.effectsTable.GetWeightedRandom(amount, new(seed), toExclude).ToNamesList();
        }

        public void Pick(EffectModel reward) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(GetCurrentPick());
            }

            var lastPick = GetCurrentPick();
            Log.Info($"[Cor] Set last date pick: {lastPick.date.year} {lastPick.date.season} {lastPick.date.quarter}");
            if (reward != null) {
                SendPickAnalytics(lastPick, reward.Name);
            }

            // Only regular picks advance the last pick date, which ShouldGeneratePickFor compares
            // against.
            if (!lastPick.isExtra) {
                Serviceable.StateService.Gameplay.lastCornerstonePickDate = lastPick.date;
            }

            // The pick is removed before the reward is applied. Listeners on OnRewardsPicked then
            // already see the next pending pick, if there is one, as current.
            Picks.Remove(lastPick);
            if (reward != null) {
                reward.Apply(EffectContextType.None);
            }

            // A null reward means the pick was declined. The decline good is stored instead.
            if (reward == null) {
                RewardForDecline();
            }

            OnRewardsPicked.OnNext(reward);
        }

        void RewardForDecline() {
            Serviceable.StorageService.Main.Store(Serviceable.Biome.seasons.seasonRewardsDeclineGood.ToGood());
        }

        public int GetRerollsLeft() {
            // In debug mode with cornerstone debugging on, one reroll is always reported as left.
            // Reroll still decrements the stored counter.
            if (Serviceable.IsDebugMode && DebugModes.Cornerstones) {
                return 1;
            }

            return Serviceable.StateService.Gameplay.cornerstonesRerollsLeft;
        }

        public void Reroll() {
            if (DebugModes.Assertions) {
                Assert.IsTrue(GetRerollsLeft() > 0);
            }

            var pick = GetCurrentPick();
            SendRerollAnalytics(pick);

            Serviceable.StateService.Gameplay.cornerstonesRerollsLeft--;
            // Bumping the seed gives a different option set for the same reward. A new id is taken
            // too.
            pick.seed++;
            pick.id = Serviceable.TwitchService.GetUniqueTwitchId();
            Log.Info($"[Cor] Reroll for date {pick.date}. Is extra: {pick.isExtra}");
            // The exclude list is built before the options are replaced. It therefore holds this
            // pick's current options as well as those of other pending picks.
            GetCurrentPick().options = GenerateRewards(FindRewardsFor(pick.date, pick.isExtra), pick.seed,
                GetAllCurrentOptions());
            OnReroll.OnNext();
        }

        void SendPickAnalytics(RewardPickState state, string effect) {
            if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome)) {
                return;
            }

            Serviceable.GameAnalyticsService.Cornerstones.SendCornerstonePick(state.options, effect);
        }

        void SendRerollAnalytics(RewardPickState state) {
            if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome)) {
                return;
            }

            Serviceable.GameAnalyticsService.Cornerstones.SendCornerstoneReroll(state.options);
        }

        public void RemoveEtherealOptions() {
            var pick = GetCurrentPick();
            // Removes from the end, so the indexes still to be visited are not shifted.
            for (int i = pick.options.Count - 1; i >= 0; i--) {
                if (Serviceable.Settings.GetEffect(pick.options[i]).isEthereal) {
                    pick.options.RemoveAt(i);
                }
            }

            // If every option was ethereal, the pick is declined through Pick(null), and the
            // decline good is granted.
            if (pick.options.Count == 0) {
                Pick(null);
            }
        }

        public bool CanPickOption(int index) {
            // Without an active poll, any option index may be picked.
            if (!Serviceable.TwitchPollService.IsPollSystemActive()) {
                return true;
            }

            return Serviceable.TwitchPollService.CanPick(GetCurrentPick(), index);
        }
    }
}
