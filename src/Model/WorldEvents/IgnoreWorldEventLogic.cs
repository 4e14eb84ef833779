/*
 * World event logic with no effect. Execution completes at once with true, without removing the
 * event or touching cycle state. It is always executable, supplies no text sources, has no
 * rewards, and does nothing at game start or end.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class IgnoreWorldEventLogic : WorldEventLogic
    {
        protected override string TypeHeader => "=== Ignore Logic ===";

        protected override string GetTextSourcesInfo() => $"Sources: none";

        public override string GetResultDescription() => null;

        public override bool CanBeExecuted() => true;

        public override string GetExecutionBlockReason() => null;

        protected override UniTask<bool> OnExecution(WorldEventState state) => CompletedTask;

        protected override void OnExecutionCanceled(WorldEventState state) { }

        protected override void OnGameStarted(WorldEventState state) { }

        protected override void OnGameFinished(WorldEventState state, bool hasWon) { }

        public override CycleEffectModel[] GetEffects() => EmptyEffectsArray;
    }
}
