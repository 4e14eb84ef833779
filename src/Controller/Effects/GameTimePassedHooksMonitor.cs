/*
 * Wires hooks that fire after each span of game time. The tracker gets per-frame ticks from
 * RXService.EveryUpdate. At init it is set to the current GameTime, so spans that already passed
 * fire at once.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Effects
{
    public class GameTimePassedHooksMonitor : HookMonitor<GameTimePassedHook, GameTimePassedTracker>
    {
        protected override void AddHandle(GameTimePassedTracker tracker)
        {
            tracker.handle.Add(RXService.EveryUpdate().Subscribe(tracker.Update));
        }

        protected override GameTimePassedTracker CreateTracker(HookState state, GameTimePassedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
           => new GameTimePassedTracker(state, model, effectModel, effectState);

        protected override void InitValue(GameTimePassedTracker tracker)
            => tracker.SetAmount(GameTime);

        protected override float GetInitFloatValueFor(GameTimePassedHook model) => GameTime;

        /// <summary>
        /// Example: a value of 150 with 60 seconds gives a preview of 2.
        /// </summary>
        protected override int GetFiredAmountPreviewFor(GameTimePassedHook model) => Mathf.FloorToInt(GetInitValueFor(model) / model.seconds);
    }
}
