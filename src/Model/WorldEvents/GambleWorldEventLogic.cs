/*
 * World event logic for a wager. Executing adds the game effects to the cycle's active event
 * effects and clicks the event's field. The instant effects are applied when the game starts, and
 * a won game marks the event for reward. Cancelling or finishing empties the active event effects
 * list. Execution is allowed only while every instant effect can be drawn.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class GambleWorldEventLogic : WorldEventLogic
    {
        [SerializeField] private CycleEffectModel[] instantEffects;
        [Space(20)]
        [SerializeField] private EffectModel[] gameEffects;
        [SerializeField] private LocaText rewardsDescription;
        [SerializeField] private CycleEffectModel[] rewards;

        protected override string TypeHeader => "=== Gamble Modifier Logic ===";

        public override bool CanBeExecuted() => instantEffects.All(i => i.CanBeDrawn());

        /// <summary>
        /// Valid only when some instant effect cannot be drawn; otherwise First throws
        /// InvalidOperationException.
        /// </summary>
        public override string GetExecutionBlockReason() => instantEffects.First(i => !i.CanBeDrawn()).GetDrawLockReason();

        protected override string GetTextSourcesInfo() => $"Sources: first instant effects, then game effects, then rewards";

        /// <summary>
        /// Indexes run across instant effects, then game effects, then rewards. For example, with 2
        /// instant and 3 game effects, index 4 becomes 2 and yields gameEffects[2]. Index 6 becomes
        /// 4, then 1, and yields rewards[1].
        /// </summary>
        protected override ITextArgSource GetTextArgSource(int sourceIndex)
        {
            if (instantEffects.HasIndex(sourceIndex))
                return instantEffects[sourceIndex];

            sourceIndex -= instantEffects.Length;

            if (gameEffects.HasIndex(sourceIndex))
                return gameEffects[sourceIndex];

            sourceIndex -= gameEffects.Length;

            if (rewards.HasIndex(sourceIndex))
                return rewards[sourceIndex];

            return null;
        }

        public override string GetResultDescription() => rewardsDescription.Text;

        protected override UniTask<bool> OnExecution(WorldEventState state)
        {
            // This appends to whatever the list already holds, whereas the game-effect logic
            // replaces the list outright.
            foreach (var effect in gameEffects)
                Cycle.activeEventsEffects.Add(effect.Name);

            ClickOnField(state);

            return CompletedTask;
        }

        protected override void OnExecutionCanceled(WorldEventState state) => Cycle.activeEventsEffects.Clear();

        protected override void OnGameStarted(WorldEventState state)
        {
            foreach (var effect in instantEffects)
                effect.Apply();
        }

        protected override void OnGameFinished(WorldEventState state, bool hasWon)
        {
            // The whole list is emptied, including names that OnExecution added.
            Cycle.activeEventsEffects.Clear();
            // Analytics are sent for both outcomes, but only a win is recorded for reward.
            SendResultAnalytics(state, hasWon);
            if (hasWon)
                MarkToReward(state);
        }

        public override CycleEffectModel[] GetEffects() => rewards;
    }
}
