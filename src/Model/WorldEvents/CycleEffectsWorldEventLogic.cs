/*
 * World event logic that applies a fixed set of cycle effects immediately on execution and then
 * requests the event's removal. It does nothing at game start or end and gives no rewards. It can
 * execute only when every configured effect can be drawn, and its text argument indexes map
 * straight into the effects array.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class CycleEffectsWorldEventLogic : WorldEventLogic
    {
        [Space(20)]
        [Header("Logic")]
        [SerializeField] private CycleEffectModel[] effects;

        protected override string TypeHeader => "=== Cycle Effects Logic ===";

        protected override string GetTextSourcesInfo() => "Sources: effects";

        public override bool CanBeExecuted() => effects.All(e => e.CanBeDrawn());

        /// <summary>
        /// Valid only when CanBeExecuted is false; if every effect can be drawn, First throws
        /// InvalidOperationException.
        /// </summary>
        public override string GetExecutionBlockReason() => effects.First(e => !e.CanBeDrawn()).GetDrawLockReason();

        protected override ITextArgSource GetTextArgSource(int sourceIndex)
        {
            if (!effects.HasIndex(sourceIndex))
                return null;

            return effects[sourceIndex];
        }

        public override string GetResultDescription() => null;

        protected override UniTask<bool> OnExecution(WorldEventState state)
        {
            // Effects are applied before the removal request, and the method finishes
            // synchronously with a true result.
            ApplyEffects();

            RemoveEvent(state);

            return CompletedTask;
        }

        private void ApplyEffects()
        {
            foreach (var effect in effects)
                effect.Apply();
        }

        protected override void OnExecutionCanceled(WorldEventState state) { }

        protected override void OnGameStarted(WorldEventState state) { }

        protected override void OnGameFinished(WorldEventState state, bool hasWon) { }

        public override CycleEffectModel[] GetEffects() => EmptyEffectsArray;
    }
}
