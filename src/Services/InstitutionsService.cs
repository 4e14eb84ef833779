/*
 * Switches institution effects on and off by worker count, keeping the names of active effects in
 * shared state. Registering or a worker joining applies each of the institution's effects that is
 * not yet active once any institution with the same model meets the effect's minimum worker count.
 * Unregistering or a worker leaving removes each active effect once none does. Effects are tracked
 * by name only, so an effect counts once however many institutions qualify.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model.Effects;

namespace Rendania.Services
{
    public class InstitutionsService : GameService, IInstitutionsService
    {
        private List<string> ActiveEffects => Serviceable.StateService.BuildingsEffects.activeInstitutionsEffects;

        public void Register(Institution institution) => WorkerJoined(institution);
        public void Unregister(Institution institution) => WorkerLeft(institution);

        public void WorkerJoined(Institution institution)
        {
            foreach (var effect in institution.model.activeEffects)
            {
                if (IsActive(effect) || !ShouldBeActive(effect, institution)) continue;

                Apply(institution, effect);
            }
        }

        public void WorkerLeft(Institution institution)
        {
            foreach (var effect in institution.model.activeEffects)
            {
                if (!IsActive(effect) || ShouldBeActive(effect, institution)) continue;

                Remove(institution, effect);
            }
        }

        /// <summary>
        /// Scans every registered institution sharing this model, including the given one. For
        /// example, with minWorkers 3, two buildings holding 2 and 3 workers keep the effect
        /// active, and it is removed only when both drop below 3.
        /// </summary>
        private bool ShouldBeActive(InstitutionEffectModel effect, Institution institution)
        {
            foreach (var other in Serviceable.BuildingsService.Institutions.Values)
            {
                if (other.model == institution.model && ShouldBeActiveFor(effect, other))
                    return true;
            }

            return false;
        }

        private bool ShouldBeActiveFor(InstitutionEffectModel effect, Institution institution)
            => institution.CountWorkers() >= effect.minWorkers;

        /// <summary>
        /// Matching is by Name, so two effect entries with the same name share one active slot.
        /// </summary>
        private bool IsActive(InstitutionEffectModel effect) => ActiveEffects.Contains(effect.Name);

        private void Remove(Institution institution, InstitutionEffectModel effect)
        {
            // The removal is made in the context of the institution whose change triggered it,
            // which can differ from the one used when it was applied.
            effect.effect.Remove(EffectContextType.Building, institution.Id);
            ActiveEffects.Remove(effect.Name);
        }

        private void Apply(Institution institution, InstitutionEffectModel effect)
        {
            ActiveEffects.Add(effect.Name);
            effect.effect.Apply(EffectContextType.Building, institution.Id);
        }
    }
}
