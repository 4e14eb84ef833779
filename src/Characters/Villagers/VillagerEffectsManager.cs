/*
 * Keeps a villager's resolve effects in state.resolveEffects, keyed by effect name, with a ticks
 * counter used for stacking. ResolveService is notified only when an effect first appears or fully
 * disappears. Restore re-sends additions for saved entries, and Dispose sends removals and then
 * clears the dictionary.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Characters.Villagers
{
    public class VillagerEffectsManager : Serviceable
    {
        private readonly Villager villager;

        private VillagerState State => villager.state;

        public VillagerEffectsManager(Villager villager) => this.villager = villager;

        public void Restore()
        {
            foreach (var stateName in State.resolveEffects.Keys)
            {
                ResolveService.EffectAdded(villager, Settings.GetResolveEffect(stateName));
            }
        }

        public void Dispose()
        {
            foreach (var stateName in State.resolveEffects.Keys)
            {
                ResolveService.EffectRemoved(villager, Settings.GetResolveEffect(stateName));
            }

            State.resolveEffects.Clear();
        }

        /// <summary>
        /// A non-stacking effect already present is ignored, and a stacking one only gains a tick.
        /// Only a brand-new effect creates an entry and notifies ResolveService. Adding a stacking
        /// effect three times leaves one entry, raises ticks twice and sends one EffectAdded.
        /// </summary>
        public void AddEffect(ResolveEffectModel effect)
        {
            var isImpactedBy = State.resolveEffects.ContainsKey(effect.Name);
            if (isImpactedBy && !effect.stacks)
            {
                return;
            }

            if (isImpactedBy)
            {
                State.resolveEffects[effect.Name].ticks++;
                return;
            }

            State.resolveEffects.Add(effect.Name, new VillagerResolveEffectState(effect.resolve));
            ResolveService.EffectAdded(villager, effect);
        }

        public void RemoveEffect(ResolveEffectModel effect)
        {
            if (!IsImpactedBy(effect))
            {
                return;
            }

            // A single stack is peeled off only for stacking, removedByStack effects with more
            // than one tick. Every other case drops the whole entry.
            if (effect.stacks && effect.removedByStack && State.resolveEffects[effect.Name].ticks > 1)
            {
                State.resolveEffects[effect.Name].ticks--;
                return;
            }

            State.resolveEffects.Remove(effect.Name);
            ResolveService.EffectRemoved(villager, effect);
        }

        public bool IsImpactedBy(ResolveEffectModel effect) => State.resolveEffects.ContainsKey(effect.Name);

        /// <summary>
        /// Returns the entry's ticks, or 0 when the effect is absent.
        /// </summary>
        public int GetStacksOf(ResolveEffectModel effect)
        {
            if (!IsImpactedBy(effect)) return 0;

            return State.resolveEffects[effect.Name].ticks;
        }

        /// <summary>
        /// Sums each entry's Resolve value, returning 0 when there are no effects.
        /// </summary>
        public int GetResolveImpact()
        {
            if (State.resolveEffects.Count == 0)
            {
                return 0;
            }

            return State.resolveEffects.Values.Sum(e => e.Resolve);
        }

        public int GetResolveImpact(ResolveEffectModel effect)
        {
            if (!State.resolveEffects.ContainsKey(effect.Name))
            {
                return 0;
            }

            return State.resolveEffects[effect.Name].Resolve;
        }
    }
}
