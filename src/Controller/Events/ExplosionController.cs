/*
 * Runs explosions requested through the blackboard, and replays explosion states already in the
 * shared list once the game is ready. Each explosion is recorded as its effect name and centre,
 * carried out by an ExplosionExecutor, and removed from the list when done. Finished executors go
 * back into a queue for reuse, so explosions running at the same time each have their own
 * executor.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Controller.Events
{
    public class ExplosionController : GameMB
    {
        List<ExplosionState> ExplosionsStates => GameMB.StateService.Events.explosions;

        /// <summary>
        /// Holds idle executors only; an executor is out of the queue while its explosion runs.
        /// </summary>
        readonly Queue<ExplosionExecutor> executors = new Queue<ExplosionExecutor>();

        void Start()
        {
            PrepareForEvents();
            CallWhenGameReady(RestoreExplosions);
        }

        void PrepareForEvents()
        {
            GameMB.GameBlackboardService.OnExplosionRequested
                .Subscribe(ExecuteNewExplosion)
                .AddTo(this);
        }

        void RestoreExplosions()
        {
            foreach (var state in ExplosionsStates)
            {
                var effect = MB.Settings.GetEffect(state.model) as ExplosionEffectModel;
                ExecuteExplosion(GetExecutor(), state, effect).Forget();
            }
        }

        void ExecuteNewExplosion(ExplosionRequest request)
        {
            var state = CreateState(request);
            ExplosionsStates.Add(state);
            ExecuteExplosion(GetExecutor(), state, request.effect).Forget();
        }

        async UniTaskVoid ExecuteExplosion(ExplosionExecutor executor, ExplosionState state, ExplosionEffectModel model)
        {
            await executor.ExecuteExplosion(state, model);
            ExplosionsStates.Remove(state);
            // Requeued only after the explosion task completes, so a queued executor is never
            // busy.
            executors.Enqueue(executor);
        }

        ExplosionState CreateState(ExplosionRequest request) => new ExplosionState
        {
            model = request.effect.Name,
            origin = request.center,
        };

        ExplosionExecutor GetExecutor()
        {
            // New executors are created with this controller's destroy token.
            if(executors.Count <= 0)
                return new ExplosionExecutor(GetDestroyToken());
            else
                return executors.Dequeue();
        }
    }
}
