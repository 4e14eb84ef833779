/*
 * Reports finished expeditions, cycle endings and picked modifier rewards as world analytics
 * events. Init first reports any game result left in the world state. It then subscribes to cycle
 * end phases and modifier reward picks from WorldBlackboardService, tying both subscriptions to
 * the inherited disposables.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Meta;
using Rendania.Services.Analytics;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services.World.Analytics
{
    public class CycleAnalytics : BaseWorldAnalytics
    {

        public CycleAnalytics(IAnalyticsSender sender) : base(sender) { }


        public override void Init()
        {
            // Runs before the subscriptions, so a result stored from the last game is sent on
            // start-up.
            CheckForFinishedGame();

            // Only the animation-sequence-start phase counts as the cycle ending, and nothing is
            // sent until the main tutorial is finished.
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.AnimationsSequenceStartd)
                .Where(TutorialService.IsMainFinished)
                .Subscribe(SendCycleFinished)
                .AddTo(disposables);

            WorldBlackboardService.OnModifierRewardPicked
                .Subscribe(OnModifierRewardPicked)
                .AddTo(disposables);
        }


        private void CheckForFinishedGame()
        {
            if (WorldStateService.WorldState.gameResult == null) return;

            SendGameFinished(WorldStateService.WorldState.gameResult);
            // Clearing the stored result after sending keeps the same game from being reported
            // again on the next Init.
            WorldStateService.WorldState.gameResult = null;
        }


        private void SendGameFinished(GameResultState gameResult)
        {
            SendWorldEvent(ExpeditionFinished, new Dictionary<string, object>
            {
                {HasWon, gameResult.hasWon},
                {DifficultyIndex, gameResult.difficultyIndex},
            });
        }


        private void SendCycleFinished()
        {
            SendWorldEvent(CycleEnded, new Dictionary<string, object>
            {
                {SealTried, GetTriedSealIndex()},
                {SealWon, HasWonSeal()},
            });
        }


        private void OnModifierRewardPicked(CycleEffectModel cycleEffect)
        {
            SendWorldEvent(ModifierRewardPicked, new Dictionary<string, object>
            {
                {Pick, cycleEffect.Name},
            });
        }


        private int GetTriedSealIndex()
        {
            // Returns -1 when no seal was tried this cycle; otherwise returns the tried seal's
            // difficulty index.
            if (!HasTriedSeal()) return -1;
            return Settings.GetWorldSeal(WorldStateService.Cycle.sealTried).difficulty.index;
        }


        private bool HasWonSeal()
        {
            return WorldSealsService.GetSealFinishedThisCycle() != null;
        }


        private bool HasTriedSeal()
        {
            return WorldStateService.Cycle.sealTried != null;
        }


        private const string ExpeditionFinished = "expedition_finished";
        private const string CycleEnded = "cycle_ended";
        private const string ModifierRewardPicked = "modifier_reward_picked";
        private const string HasWon = "won";
        private const string DifficultyIndex = "difficulty_index";
        private const string SealTried = "seal_tried";
        private const string SealWon = "seal_won";
        private const string Pick = "pick";
    }
}
