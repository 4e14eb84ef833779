/*
 * A goal that is met by winning a set number of games in the sealed biome with a world seal at
 * least as hard as the configured seal. GameFinished counts each qualifying win and then re-checks
 * completion.
 */
using Rendania.Buildings;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Goals
{
    [CreateAssetMenu(menuName = "Rendania/Goals/Win Seal")]
    public class WinSealGoalModel : GoalModel
    {
        public int gamesAmount;
        public WorldSealModel seal;

        protected override string GetDescriptionInfo
            => "{0} - games amount, {1} - seal name";

        protected override string GetDescription()
            => GetText(
                description.key,
                gamesAmount,
                seal.displayName
            );

        public override float GetMetaProgress(GoalState state)
            => (float) state.amount / gamesAmount;

        public override string GetMetaProgressText(GoalState state)
            => $"{state.amount}/{gamesAmount}";

        public override bool IsCompleted(GoalState state)
            => state.amount >= gamesAmount || gamesAmount == 1 && HasEverWonSeal();

        bool HasEverWonSeal()
            => !SO.MetaStateService.Stats.highestWonSeal.IsNone()
               && SO.Settings.GetWorldSeal(SO.MetaStateService.Stats.highestWonSeal).difficulty.index
               >= seal.difficulty.index;

        public override void GameFinished(GoalState state, bool hasWon)
        {
            if (state.completed || !hasWon)
                return;

            if (!IsCorrectSeal())
                return;

            state.amount++;
            state.completed = IsCompleted(state);
        }

        bool IsCorrectSeal()
        {
            // Games outside the sealed biome never count, whatever seal is active.
            if (SO.BiomeService.CurrentBiome != SO.Settings.worldConfig.sealedBiome)
                return false;

            return SO.GameSealService.GetCurrentWorldSeal().difficulty.index >= seal.difficulty.index;
        }
    }
}
