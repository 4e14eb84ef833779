/*
 * Updates the world cycle state when a game ends, using the reputation service's game-result
 * stream. For regular games it advances the cycle year and records wins, failed towns, the
 * analytics result, modifier rewards and seal fragments. It also resets per-game cycle effects and
 * counts the game. Every step writes into the shared cycle state held by the world state service,
 * so their order matters. The failed-town record reads the year after it has been advanced, and
 * the sealed-biome check runs last so it can override the year and subtract fragments after this
 * game's fragments were added.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class CycleStateGameUpdater : BaseMetaStateGameUpdater
    {
        private CycleState Cycle => Serviceable.WorldStateService.Cycle;

        /// <summary>
        /// The subscription is tied to the passed disposables, so disposing them stops cycle
        /// updates; a result emitted before Init is called is not processed here.
        /// </summary>
        public void Init(CompositeDisposable disposables)
        {
            Serviceable.ReputationService.OnGameResult
                       .Subscribe(GameFinished)
                       .AddTo(disposables);
        }

        private void GameFinished(bool hasWon)
        {
            // Non-regular games leave the cycle state untouched.
            if (IsNotRegularGame())
            {
                return;
            }

            AddYears();
            MarkGameAsWon(hasWon);
            // Runs after AddYears, so a failed town records the already advanced year.
            AddFailedCity(hasWon);
            SaveAnalyticsResult(hasWon);
            SetModifiersRewards(hasWon);
            AddSealFramgents(hasWon);
            UpdateCycleEffects();
            UpdateCycleStats();
            // Must stay last: it overwrites the year and subtracts the seal's start cost after the
            // fragments for this win were added.
            CheckForSealedBiomeGame(hasWon);
        }

        private void AddYears()
        {
            // Adds at least the configured minimum; e.g. a town finished in year 2 with
            // minYearsPerTown 3 adds 3 years, and one finished in year 5 adds 5.
            Cycle.year += Mathf.Max(Serviceable.CalendarService.Year, Serviceable.Settings.worldConfig.minYearsPerTown);
        }

        private void MarkGameAsWon(bool hasWon)
        {
            if (!hasWon)
            {
                return;
            }

            Cycle.gamesWonInCycle++;
            // Widens the min/max range of difficulty indices won in this cycle to include the
            // current one.
            Cycle.lowestDifficultyWonInCycle = Mathf.Min(Cycle.lowestDifficultyWonInCycle,
                Serviceable.BiomeService.DifficultyIndex);
            Cycle.highestDifficultyWonInCycle = Mathf.Max(Cycle.highestDifficultyWonInCycle,
                Serviceable.BiomeService.DifficultyIndex);
        }

        private void SaveAnalyticsResult(bool hasWon)
        {
            Serviceable.WorldStateService.WorldState.gameResult = new GameResultState
            {
                hasWon = hasWon,
                difficultyIndex = Serviceable.BiomeService.Difficulty.index,
                worldField = Conditions.worldMapField
            };
        }


        private void SetModifiersRewards(bool hasWon)
        {
            if (!hasWon)
            {
                return;
            }

            // Each influencing modifier whose effect is not positive earns one reward; e.g. two
            // negative and one positive modifier add 2.
            Cycle.modifierRewardsToCollect += CountNearNegativeModifier();
            // All influencing modifiers, positive or not, are recorded as finished by name.
            Cycle.finishedModifiers.AddRange(GetAllModifiers().SelectNames());
        }

        private void AddSealFramgents(bool hasWon)
        {
            if (!hasWon || IsNotRegularGame())
            {
                return;
            }

            // The win amount comes from the difficulty and goes both to the spendable count and to
            // the lifetime total.
            var amount = Serviceable.BiomeService.Difficulty.sealFramentsForWin;
            Cycle.sealFragments += amount;
            Cycle.totalSealFragments += amount;
        }

        private void CheckForSealedBiomeGame(bool hasWon)
        {
            // Only a game played in the configured sealed biome ends the cycle.
            if (Serviceable.Biome != Serviceable.Settings.worldConfig.sealedBiome)
            {
                return;
            }

            var seal = GetCurrentSeal();

            ForceFinishCycle();
            SetSealResult(hasWon, seal);
            // Runs whether the seal game was won or lost, so the start cost is paid either way.
            RemoveFragments(seal);
        }

        private void RemoveFragments(Model.WorldSealModel seal)
        {
            // Takes the seal's start cost from the spendable count only; totalSealFragments keeps
            // the lifetime sum.
            Cycle.sealFragments -= seal.minFragmentsToStart;
        }

        private void SetSealResult(bool hasWon, Model.WorldSealModel seal)
        {
            Cycle.sealTried = seal.Name;
            Cycle.sealWon = hasWon;
        }

        private void ForceFinishCycle()
        {
            // Jumps the year to the cycle length, as if all of the cycle's years had passed.
            Cycle.year = Cycle.yearsInCycle;
        }

        private int CountNearNegativeModifier()
        {
            return GetAllModifiers().Count(m => !m.effect.IsPositive);
        }

        private IEnumerable<Model.ModifierModel> GetAllModifiers()
        {
            // Resolves each modifier id influencing the town's world-map field to its settings
            // model; on a win this is called twice, for counting and for names, querying the world
            // state each time.
            return Serviceable.WorldStateService
                              .GetModifiersInfluencing(Conditions.worldMapField)
                              .Select(Serviceable.Settings.GetModifier);
        }

        private void AddFailedCity(bool hasWon)
        {
            if (hasWon)
            {
                return;
            }

            Serviceable.WorldStateService.WorldState.failedCities.Add(CreateFailedCityState());
        }

        private WorldCityState CreateFailedCityState()
        {
            return new WorldCityState
            {
                field = Conditions.worldMapField,
                finishedYear = Cycle.year,
                population = Serviceable.VillagersService.VillagerCount,
                hasStaticName = HasStaticName(),
                name = GetTownName(),
                wasWon = false
            };
        }

        private string GetTownName()
        {
            if (IsNotRegularGame())
            {
                return Serviceable.WorldStateService.GetRandomTownName();
            }

            return Serviceable.WorldStateService.GetField(Conditions.worldMapField).name;
        }

        private bool HasStaticName()
        {
            // A name counts as static for non-regular games, for fields flagged as static, or in
            // any tutorial biome.
            return IsNotRegularGame()
                   || Serviceable.WorldStateService.GetField(Conditions.worldMapField).hasStaticName
                   || Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome);
        }

        private void UpdateCycleStats()
        {
            Cycle.gamesPlayedInCycle++;
        }

        private void UpdateCycleEffects()
        {
            // Takes the preparation points this game used out of the cycle's bonus pool and resets
            // the embark range bonus to zero after every game.
            Serviceable.WorldStateService.CycleEffects.bonusPreparationPoints -=
                Conditions.bonusPreparationPointsUsed;
            Serviceable.WorldStateService.CycleEffects.bonusEmbarkRange = 0;
        }

        private Model.WorldSealModel GetCurrentSeal()
        {
            return Serviceable.GameSealService.GetCurrentWorldSeal();
        }
    }
}
