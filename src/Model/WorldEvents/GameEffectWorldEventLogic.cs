/*
 * World event logic that turns on a set of game effects for the coming game. Execution replaces
 * the cycle's active event effects with these effect names and clicks the event's field. The list
 * is emptied on cancel and at game end, and a win marks the event for reward. It can always be
 * executed.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class GameEffectWorldEventLogic : WorldEventLogic
    {
        [Space(20)]
        [Header("Logic")]
        [SerializeField] private EffectModel[] gameEffects;
        [SerializeField] private LocaText rewardsDescription;
        [SerializeField] private CycleEffectModel[] rewards;

        protected override string TypeHeader => "=== Game Modifier Logic ===";

        public override bool CanBeExecuted() => true;

        public override string GetExecutionBlockReason() => null;

        protected override string GetTextSourcesInfo() => "Sources: first game effects then rewards";

        protected override ITextArgSource GetTextArgSource(int sourceIndex)
        {
            if (gameEffects.HasIndex(sourceIndex))
                return gameEffects[sourceIndex];

            // Rewards follow the game effects. With 2 game effects, index 3 maps to rewards[1],
            // and anything past the end returns null.
            var rewardIndex = sourceIndex - gameEffects.Length;

            return rewards.HasIndex(rewardIndex) ? rewards[rewardIndex] : null;
        }

        public override string GetResultDescription() => rewardsDescription.Text;

        protected override UniTask<bool> OnExecution(WorldEventState state)
        {
            // This assignment discards any names already in the list rather than appending to
            // them.
            Cycle.activeEventsEffects = gameEffects.SelectNames().ToList();

            ClickOnField(state);

            return CompletedTask;
        }

        protected override void OnExecutionCanceled(WorldEventState state) => Cycle.activeEventsEffects.Clear();

        protected override void OnGameStarted(WorldEventState state) { }

        protected override void OnGameFinished(WorldEventState state, bool hasWon)
        {
            Cycle.activeEventsEffects.Clear();
            // Analytics go out whether the game is won or lost; only a win adds a reward entry.
            SendResultAnalytics(state, hasWon);
            if (hasWon)
                MarkToReward(state);
        }

        public override CycleEffectModel[] GetEffects() => rewards;
    }
}
