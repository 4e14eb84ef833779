/*
 * Keeps the global resolve effects in step with the main hearth's fire. During loading it
 * subscribes to the blackboard's hearth-ignited and hearth-died-down streams and ties the
 * subscriptions to destroyDisposables, so they end with the service. When the main hearth ignites,
 * it adds the burning-fire effect and removes the no-fire penalty. When it dies down, it swaps
 * them back, unless the penalty already has stacks.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Services;
using UniRx;

namespace Rendania.Services
{
    public class FireService : GameService, IFireService
    {
        ResolveConfig ResolveConfig => Serviceable.Settings.resolveConfig;

        protected override UniTask OnLoading()
        {
            PrepareForEvents();
            return base.OnLoading();
        }

        void PrepareForEvents()
        {
            Serviceable.GameBlackboardService.OnHearthIgnited
                .Subscribe(OnHearthIgnited)
                .AddTo(destroyDisposables);
            Serviceable.GameBlackboardService.OnHearthDiedDown
                .Subscribe(OnHearthDiedDown)
                .AddTo(destroyDisposables);
        }

        void OnHearthIgnited(Buildings.Hearth hearth)
        {
            if (!hearth.IsMainHearth())
                return;

            // Each effect is applied only when its config field passes the truth test, so an unset
            // entry is skipped.
            if (ResolveConfig.burningFireEffect)
                Serviceable.ResolveService.AddGlobalEffect(ResolveConfig.burningFireEffect);

            if (ResolveConfig.noFirePenalty)
                Serviceable.ResolveService.RemoveGlobalEffect(ResolveConfig.noFirePenalty);
        }

        void OnHearthDiedDown(Buildings.Hearth hearth)
        {
            if (!hearth.IsMainHearth())
                return;

            // Without this guard, a repeated die-down would add another penalty stack. If one
            // stack is already present, the handler returns early and leaves both effects as they
            // are.
            if (IsPenaltyActive())
                return;

            if (ResolveConfig.burningFireEffect)
                Serviceable.ResolveService.RemoveGlobalEffect(ResolveConfig.burningFireEffect);

            if (ResolveConfig.noFirePenalty)
                Serviceable.ResolveService.AddGlobalEffect(ResolveConfig.noFirePenalty);
        }

        bool IsPenaltyActive()
        {
            if (!ResolveConfig.noFirePenalty)
                return false;

            return Serviceable.ResolveService.GetGlobalEffectStacks(ResolveConfig.noFirePenalty) > 0;
        }
    }
}
