/*
 * Checks every frame whether any water type's tanks are full. While they are full, it fires the
 * hook whenever its cooldown allows; when none are full, it reverts firings. The monitor builds
 * each tracker, updates it once at init, and keeps the per-frame subscription in the tracker's
 * handle.
 */
using Rendania.Model.Effects;
using static Rendania.Services.Serviceable;
using System.Linq;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class WaterTankFullHooksMonitor : HookMonitor<WaterTankFullHook, WaterTankFullTracker>
    {
        protected override void AddHandle(WaterTankFullTracker tracker)
        {
            tracker.handle.Add(RXService.EveryUpdate().Subscribe(_ => tracker.Update()));
        }

        protected override WaterTankFullTracker CreateTracker(HookState state, WaterTankFullHook model, HookedEffectModel effectModel, HookedEffectState effectState) =>
            new WaterTankFullTracker(state, model, effectModel, effectState);

        protected override void InitValue(WaterTankFullTracker tracker) => tracker.Update();
    }

    public class WaterTankFullTracker : HookTracker<WaterTankFullHook>
    {
        public WaterTankFullTracker(HookState hookState, WaterTankFullHook model, HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState) { }

        public void Update() => Update(IsTankFull());

        private void Update(bool isFull)
        {
            if (!isFull)
            {
                // Reverts as many times as hookState.firedAmount reports, undoing earlier firings
                // once no tank is full.
                for (var i = 0; i < hookState.firedAmount; i++)
                {
                    Revert();
                }
            }

            // While tanks stay full, this fires again every time the cooldown has passed, so
            // firings can stack up until the tanks drop.
            if (isFull && !IsOnCooldown(model.cooldown))
            {
                Fire();
            }
        }

        public bool IsTankFull()
        {
            // True when at least one water type in Settings.Waters has full tanks.
            return Settings.Waters.Any(RainpunkService.AreTanksFull);
        }
    }
}
