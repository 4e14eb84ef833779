/*
 * Base for hook trackers. It holds the hook's persistent HookState, its settings and the hooked
 * effect, and it collects the subscriptions monitors attach in handle. Subclasses turn their
 * counts into calls to Fire and Revert, which keep hookState.firedAmount in step; Fire also stamps
 * lastFireTime. The executor is fixed at construction from effectState.isRemovalHook:
 * ApplyExecutor passes fires and reverts to the effect, while RemovalExecutor removes the effect
 * on fire. Remove ends the subscriptions and then lets the executor roll back.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects
{
    public abstract class HookTracker<T> : Serviceable where T : HookLogic
    {
        public HookState hookState;
        public T model;
        public HookedEffectModel effectModel;
        public HookedEffectState effectState;

        /// <summary>
        /// Monitors add their subscriptions here; Dispose or Remove releases all of them together.
        /// </summary>
        public CompositeDisposable handle = new();

        private readonly HookExecutor executor;


        public HookTracker(
            HookState hookState,
            T model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        )
        {
            this.hookState = hookState;
            this.model = model;
            this.effectModel = effectModel;
            this.effectState = effectState;
            // The fields must be set before this call, because the executors are built from
            // hookState, model and effectModel.
            executor = CreateExecutor(effectState);
        }

        private HookExecutor CreateExecutor(HookedEffectState effectState)
        {
            if (effectState.isRemovalHook)
                return new RemovalExecutor(hookState, model, effectModel, effectState);
            return new ApplyExecutor(hookState, model, effectModel, effectState);
        }

        /// <summary>
        /// Uses the context stored on the effect state; subclasses that have their own context call
        /// the protected overload.
        /// </summary>
        public void Fire() => Fire(effectState.contextType, effectState.contextId);

        protected void Fire(EffectContextType contextType, int contextId)
        {
            executor.OnHookFired(contextType, contextId);
            // firedAmount counts the fires still in effect; ApplyExecutor's RevertAll later
            // replays that many reverts.
            hookState.firedAmount++;
            hookState.lastFireTime = GameTime;
        }

        public void Revert()
        {
            // Reverts always use the effect state's context, whatever context the matching fire
            // used.
            executor.OnHookReverted(effectState.contextType, effectState.contextId);
            hookState.firedAmount--;
        }

        public void Dispose() => handle.Dispose();

        public void Remove()
        {
            // Subscriptions are disposed first, so no more ticks or events reach the tracker while
            // the executor rolls back.
            Dispose();
            executor.OnRemoval();
        }

        protected bool IsOnCooldown(float cooldown)
            => GameTime < hookState.lastFireTime + cooldown;


        public abstract class HookExecutor
        {
            public HookState hookState;
            protected readonly HookLogic model;
            protected readonly HookedEffectModel effectModel;
            protected readonly HookedEffectState effectState;

            public abstract void OnHookFired(EffectContextType contextType, int contextId);

            public abstract void OnHookReverted(EffectContextType contextType, int contextId);

            public abstract void OnRemoval();

            protected HookExecutor(
                HookState hookState,
                HookLogic model,
                HookedEffectModel effectModel,
                HookedEffectState effectState
            )
            {
                this.hookState = hookState;
                this.model = model;
                this.effectModel = effectModel;
                this.effectState = effectState;
            }
        }


        public class ApplyExecutor : HookExecutor
        {
            public ApplyExecutor(
                HookState hookState,
                HookLogic model,
                HookedEffectModel effectModel,
                HookedEffectState effectState
            ) : base(hookState, model, effectModel, effectState) { }

            public override void OnHookFired(EffectContextType contextType, int contextId) =>
                effectModel.OnHookFired(contextType, contextId);

            public override void OnHookReverted(EffectContextType contextType, int contextId) =>
                effectModel.OnHookReverted(effectState.contextType, effectState.contextId);

            public override void OnRemoval()
            {
                // Effects are rolled back on removal only when the hook started from the current
                // value or the effect asks to clear on remove; otherwise fired effects stay
                // applied.
                if (model.startWithCurrentValue || effectModel.clearEffectsOnRemove)
                    RevertAll();
            }

            private void RevertAll()
            {
                // Replays one revert per recorded fire, so 3 fires give 3 OnHookReverted calls.
                // The count is then reset, so a second call reverts nothing.
                for (int i = 0; i < hookState.firedAmount; i++)
                    effectModel.OnHookReverted(effectState.contextType, effectState.contextId);
                hookState.firedAmount = 0;
            }
        }


        public class RemovalExecutor : HookExecutor
        {
            public RemovalExecutor(
                HookState hookState,
                HookLogic model,
                HookedEffectModel effectModel,
                HookedEffectState effectState
            ) : base(hookState, model, effectModel, effectState) { }

            public override void OnHookFired(EffectContextType contextType, int contextId) =>
                effectModel.Remove(contextType, contextId);

            public override void OnHookReverted(EffectContextType contextType, int contextId) { }

            public override void OnRemoval() { }
        }
    }
}
