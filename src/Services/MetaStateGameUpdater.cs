/*
 * Keeps the meta state in step with game start and end events. A new game records the map played
 * in its biome and flags an active game. A game result updates world, daily challenge, tutorial,
 * history and ironman data. Unlike the cycle updater, the end handler runs for every game, and
 * each step decides on its own whether non-regular games apply.
 */
using Rendania.Model.State;
using Rendania.View.HUD.Result;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Rendania.Services
{
    public class MetaStateGameUpdater : BaseMetaStateGameUpdater
    {
        private MetaGameplayState MetaGameplay => MetaStateService.Gameplay;
        private MetaConditionsState MetaConditions => MetaStateService.GameConditions;
        private MarketingState Marketing => MetaStateService.Marketing;

        public void Init(CompositeDisposable disposables)
        {
            // Both subscriptions end when the passed disposables are disposed.
            Serviceable.ReputationService.OnGameResult
                       .Subscribe(GameFinished)
                       .AddTo(disposables);
            Serviceable.GameController.OnGameStarted
                       .Subscribe(GameStarted)
                       .AddTo(disposables);
        }

        private void GameStarted(bool newGame)
        {
            // Only starts flagged as new are handled; other starts change nothing here.
            if (newGame)
            {
                NewGameStarted();
            }
        }

        private void NewGameStarted()
        {
            AddMapAsPlayed();
            MarkGameasActive();
        }

        private void MarkGameasActive()
        {
            MetaGameplay.hasActiveGame = true;
        }

        private void AddMapAsPlayed()
        {
            // Creates the biome's list on first use; maps are appended without deduplication, so
            // replaying a map adds it again.
            if (!MetaGameplay.lastBiomMaps.ContainsKey(MetaConditions.biome))
            {
                MetaGameplay.lastBiomMaps.Add(MetaConditions.biome, new List<string>());
            }

            MetaGameplay.lastBiomMaps[MetaConditions.biome].Add(MetaConditions.map);
        }

        private void GameFinished(bool hasWon)
        {
            MarkGameAsFinished();
            MarkFieldAsCompleted(hasWon);
            CheckForTutorial(hasWon);
            SaveChallengeTime(hasWon);
            SaveInHistory(hasWon);
            SetIronmanResult(hasWon);
        }

        private void SaveChallengeTime(bool hasWon)
        {
            if (!hasWon || !Conditions.isDailyChallange)
            {
                return;
            }

            // When the daily service reports no difficulty completed today, the older list is
            // cleared first, so the list only collects today's finished difficulties.
            if (!Serviceable.DailyService.AnyDifficultyCompletedToday())
            {
                MetaGameplay.finishedDailyDifficulties.Clear();
            }

            // The engine's start time is stored as the finish marker, not the current time.
            MetaGameplay.lastFinishedDaily = Serviceable.StateService.Engine.startTime;
            MetaGameplay.finishedDailyDifficulties.Add(Serviceable.BiomeService.Difficulty.Name);
        }

        private void MarkGameAsFinished()
        {
            Marketing.earlyAccessPopupShown = false;
        }

        private void MarkFieldAsCompleted(bool hasWon)
        {
            // Only wins of regular games mark the world field as won.
            if (!hasWon || IsNotRegularGame())
            {
                return;
            }

            Serviceable.WorldStateService.WorldState.wonField = Conditions.worldMapField;
            Serviceable.WorldStateService.WorldState.wonFieldPopulation =
                Serviceable.VillagersService.VillagerCount;
            // The stored score is the sum of points over every entry the score calculator returns.
            Serviceable.WorldStateService.WorldState.wonFieldScore =
                new ScoreCalculator().GetScore().Sum(s => s.points);
        }

        private void SaveInHistory(bool hasWon)
        {
            // A fresh creator per call is enough, since it keeps no fields and reads everything
            // from services.
            new GameHistoryCreator().SaveHistory(hasWon);
        }

        private void CheckForTutorial(bool hasWon)
        {
            if (!hasWon)
            {
                return;
            }

            if (!Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
            {
                return;
            }

            // A tutorial that was ever finished is not added again, so this path adds no duplicate
            // names.
            if (Serviceable.TutorialService.WasEverFinished(
                    Serviceable.Settings.tutorialsConfig.GetConfigFor(Serviceable.Biome)))
            {
                return;
            }

            Serviceable.MetaStateService.Tutorial.finishedTutorials.Add(
                Serviceable.Settings.tutorialsConfig.GetConfigFor(Serviceable.Biome).Name);
        }

        private void SetIronmanResult(bool hasWon)
        {
            if (!Serviceable.IsIronman || !hasWon)
            {
                return;
            }

            // Counts ironman wins on the current profile only.
            Serviceable.ProfilesService.Current.ironmanGamesWon++;
        }
    }
}
