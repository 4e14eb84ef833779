/*
 * Base for villager needs: each subclass applies its own per-villager update, and a need counts as
 * fulfilled while the villager's resolve effects contain that need's effect name.
 */
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Characters.Villagers
{
    public abstract class VillagerNeed : Serviceable
    {
        public abstract void UpdateStatus(Villager villager);

        protected bool IsFulfilled(Villager villager, NeedModel need)
        {
            return villager.state.resolveEffects.ContainsKey(need.effect.Name);
        }
    }
}
