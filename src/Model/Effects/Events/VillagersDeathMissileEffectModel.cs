/*
 * Kills villagers with a missile instead of directly. Kill publishes a DeathMissileRequest with
 * the villager and with the center of the context building as the origin. The request carries this
 * effect, so the subscriber can read the visual effect, missile speed and dead body duration.
 */
using Rendania.Characters.Villagers;
using Rendania.Controller.Events;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Death Missile")]
    public class VillagersDeathMissileEffectModel : VillagersDeathEffectModel
    {
        public DeathMissile visualEffect;
        public bool useMainHearthAsContext = false;
        public float missileSpeed = 4f;
        public float deadBodyDuration = 25f;

        protected override void Kill(Villager villager, VillagerLossType type, string reason,
            EffectContextType contextType, int contextId)
        {
            // Replaces whatever context the effect was applied with, so every missile starts from
            // the main hearth.
            if (useMainHearthAsContext)
            {
                contextType = EffectContextType.Building;
                contextId = SO.BuildingsService.GetMainHearth().Id;
            }

            // With a non-building context nothing is published, so this call does not kill the
            // villager passed in.
            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            // A building that no longer exists only logs a warning and sends no missile.
            if (SO.BuildingsService.HasBuilding(contextId))
            {
                SO.GameBlackboardService.OnDeathMissileRequested.OnNext(
                    new DeathMissileRequest(
                        this,
                        villager,
                        SO.BuildingsService.GetBuilding(contextId).Center
                    )
                );
            }
            else
            {
                Log.Warning($"{this} building context no longer exist!");
            }
        }
    }
    public class DeathMissileRequest
    {
        public VillagersDeathMissileEffectModel effect;
        public Villager villager;
        public Vector3 origin;

        public DeathMissileRequest(
            VillagersDeathMissileEffectModel effect, 
            Villager villager, 
            Vector3 origin
        )
        {
            this.effect = effect;
            this.villager = villager;
            this.origin = origin;
        }
    }
}
