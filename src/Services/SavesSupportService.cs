/*
 * Reconciles saved data with the current save format while loading, after MetaStateService and
 * TextsService. It runs capital refunds, a highest-seal transition, the world save check and the
 * game save check in that order. When a step needs the player, it places a new completion source
 * in the matching reactive property and waits until something completes it, then applies the
 * outcome and sets the property back to null. Compatibility is judged by comparing support codes
 * stored in meta state with the config's current codes. A discarded game pays out its stored run
 * rewards or the config's defaults.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services.SaveSupport;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services
{
    public class SavesSupportService : MetaService, ISavesSupportService
    {
        /// <summary>
        /// A null value means nothing is pending; a non-null source means loading waits until its
        /// task is completed.
        /// </summary>
        public ReactiveProperty<UniTaskCompletionSource> MetaResolveTask { get; } = new();
        public ReactiveProperty<UniTaskCompletionSource> CapitalResolveTask { get; } = new();
        public ReactiveProperty<UniTaskCompletionSource> WorldResolveTask { get; } = new();
        public ReactiveProperty<UniTaskCompletionSource> GameResolveTask { get; } = new();
        public ReactiveProperty<SaveUpgradeDecision> SaveUpgradeDecisionTask { get; } = new();


        private SavesSupportState State => Serviceable.MetaStateService.SavesSupport;
        private SavesSupportConfig Config => Serviceable.Settings.savesSupportConfig;


        protected override IService[] GetDependencies()
        {
            return new IService[] { Serviceable.MetaStateService, Serviceable.TextsService };
        }

        protected override async UniTask OnLoading()
        {
            // Each step awaits any pending prompt, so a later check does not start until the
            // earlier one is resolved.
            await ValidateCapital();
            await MakeMetaDecisions();
            await ValidateWorld();
            await ValidateGame();
        }

        #region Capital

        private async UniTask ValidateCapital()
        {
            if (!AnyCapitalUpgradesToRefund())
                return;

            Log.Info("Capital upgrades to refund!");

            CapitalResolveTask.Value = new UniTaskCompletionSource();
            await CapitalResolveTask.Value.Task;

            // Refunds are applied only after the prompt completes, then saved at once so the
            // cleared list and new balances reach disk together.
            RefundCapitalUpgrades();
            Serviceable.MetaStateService.SaveState();
            CapitalResolveTask.Value = null;
        }

        private void RefundCapitalUpgrades()
        {
            foreach (var currency in Serviceable.MetaStateService.Capital.upgradesRefunds)
            {
                // Refunds go through Add, so they raise the cycle and lifetime totals as well as
                // the balance.
                Serviceable.MetaEconomyService.Add(new MetaCurrency(currency));
            }

            Serviceable.MetaStateService.Capital.upgradesRefunds.Clear();
        }

        #endregion

        #region Meta

        private async UniTask MakeMetaDecisions()
        {
            await new HighestSealSaveTransitionHelper(SaveUpgradeDecisionTask).CheckForTransition();
        }

        #endregion

        #region World

        private async UniTask ValidateWorld()
        {
            // No prompt is raised when the codes match or no world save file exists.
            if (IsWorldValid() || NoWorldSaveFile())
                return;

            Log.Info("World version incompatible!");

            WorldResolveTask.Value = new UniTaskCompletionSource();
            await WorldResolveTask.Value.Task;

            RemoveOldWorldSave();
            WorldResolveTask.Value = null;
        }

        private void RemoveOldWorldSave()
        {
            try
            {
                File.Delete(GetWorldSavePath());
            }
            catch (Exception e)
            {
                // A failed delete is only logged and loading carries on.
                Log.Error($"Failed to remove incompatible world save! Reason: {e.Message}");
            }
        }

        #endregion

        #region Game

        private async UniTask ValidateGame()
        {
            if (IsGameValid() || NoGameSaveFile())
                return;

            Log.Info("Game version incompatible!");

            // Defaults are filled in before the prompt is raised, so the state holds the rewards
            // while waiting.
            EnsureAnyRewards();
            GameResolveTask.Value = new UniTaskCompletionSource();
            await GameResolveTask.Value.Task;

            // The old save is removed first, then rewards, stats and goals are updated, and meta
            // is saved once at the end.
            RemoveOldGameSave();
            GrantGameRewards();
            ResetGoals();
            SaveMeta();

            GameResolveTask.Value = null;
        }

        private void RemoveOldGameSave()
        {
            try
            {
                File.Delete(GetGameSavePath());
            }
            catch (Exception e)
            {
                Log.Error($"Failed to remove incompatible game save! Reason: {e.Message}");
            }
        }

        private void EnsureAnyRewards()
        {
            // Null or empty run rewards are replaced by the config's default game rewards.
            if (State.currentRunRewards == null || State.currentRunRewards.Count == 0)
            {
                State.currentRunRewards = Config.defaultGameRewards
                    .Select(c => c.ToCurrency())
                    .ToList();
            }
        }

        private void GrantGameRewards()
        {
            try
            {
                // An exception stops the remaining grants and stat updates; grants already made
                // are kept and the error is only logged.
                foreach (var currency in State.currentRunRewards)
                {
                    Serviceable.MetaEconomyService.Add(currency);
                }

                // A discarded game is counted as both finished and won.
                Serviceable.MetaStateService.Stats.gamesFinished++;
                Serviceable.MetaStateService.Stats.gamesWon++;
                State.modifierRewardToGrant = Serviceable.Settings.savesSupportConfig.grantModifierReward;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to grant rewards for discarded game! Reason: {e.Message}");
            }
        }

        private void ResetGoals()
        {
            foreach (var goal in Serviceable.MetaStateService.Goals.goals)
            {
                // Each goal's model is looked up in settings and told to reset for that goal's
                // state.
                Serviceable.Settings.GetGoal(goal.model).OnGameReset(goal);
            }
        }

        private void SaveMeta()
        {
            Serviceable.MetaStateService.SaveState();
        }

        #endregion


        #region Hellpers

        private static string GetWorldSavePath() => Path.Combine(Serviceable.ProfilesService.GetFolderPath(),
            "WorldSave.save");

        private static string GetGameSavePath() =>
            Path.Combine(Serviceable.ProfilesService.GetFolderPath(), "Save.save");

        private bool IsWorldValid() => State.worldSupportCode == Config.currentWorldCode;

        private bool NoWorldSaveFile() =>
            !File.Exists(Path.Combine(Serviceable.ProfilesService.GetFolderPath(), "WorldSave.save"));

        /// <summary>
        /// The game save counts as absent when meta state reports no active game, even if the file
        /// exists.
        /// </summary>
        private bool NoGameSaveFile() => !Serviceable.MetaStateService.Gameplay.hasActiveGame ||
            !File.Exists(Path.Combine(Serviceable.ProfilesService.GetFolderPath(), "Save.save"));

        private bool IsGameValid() => State.gameSupportCode == Config.currentGameCode;

        private bool AnyCapitalUpgradesToRefund() => Serviceable.MetaStateService.Capital.upgradesRefunds.Count > 0;

        #endregion
    }

    /// <summary>
    /// Bundles the header, description and options of a save-upgrade prompt with a task typed to
    /// return the chosen SaveUpgradeOption.
    /// </summary>
    public class SaveUpgradeDecision
    {
        public UniTaskCompletionSource<SaveUpgradeOption> task;
        public string header;
        public string description;
        public SaveUpgradeOption[] options;
    }

    public class SaveUpgradeOption
    {
        public string buttonText;
    }
}
