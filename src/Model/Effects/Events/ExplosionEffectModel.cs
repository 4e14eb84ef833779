/*
 * Turns a building-context effect into an explosion request. On apply it looks up the context
 * building and publishes an ExplosionRequest at the building's center on the game blackboard. The
 * request carries the effect itself, so the subscriber can read its tuning fields. PreviewStart
 * and PreviewEnd publish a building-area request sized by range and then its release, and only
 * while the game is active, so callers should pair them for the same building. Nothing is stored,
 * so removal has no work to do.
 */
using Rendania.Buildings;
using Rendania.Controller.Buildings;
using Rendania.Controller.Events;
using Rendania.Services.Monitors;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Explosion")]
    public class ExplosionEffectModel : EffectModel
    {
        public bool killVillagers = true;
        public bool destroyBuildings = true;
        public bool destroyDeposits = true;
        public bool destroyResources = true;
        /// <summary>
        /// Range is also the only argument of the description text, where it fills {0}.
        /// </summary>
        public float range = 6f;
        public float speed = 10f;
        public ExplosionParticle effect;
        public LocaText villagerDeathReason;
        public float delay;

        #region Properties

        public override bool IsPerk => false;

        public override bool IsPositive => false;

        protected override string FormatedDescription => TryFormat(description.Text, range);

        protected override string GetDescriptionInfo => "{0} - range";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            // Contexts other than a building are ignored, because there is no position to explode
            // at.
            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            // The building may have been removed before the effect applies. In that case only a
            // warning is logged and no explosion is requested.
            if (SO.BuildingsService.HasBuilding(contextId))
            {
                Explode(SO.BuildingsService.GetBuilding(contextId).Center);
            }
            else
            {
                Log.Warning($"{this} building context no longer exist!");
            }
        }

        private void Explode(Vector3 position) =>
            SO.GameBlackboardService.OnExplosionRequested.OnNext(new ExplosionRequest(this, position));

        /// <summary>
        /// Empty because applying only publishes a one-off request and keeps no state to undo.
        /// </summary>
        protected override void OnRemove(EffectContextType contextType, int contextId)
        {
        }

        public override void PreviewStart(EffectContextType contextType, int contextId)
        {
            if (!IsGameActive)
            {
                return;
            }

            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            SO.GameBlackboardService.OnBuildingAreaRequested.OnNext(
                new AreaRequest(SO.BuildingsService.GetBuilding(contextId), range)
            );
        }

        public override void PreviewEnd(EffectContextType contextType, int contextId)
        {
            if (!IsGameActive)
            {
                return;
            }

            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            SO.GameBlackboardService.OnBuildingAreaReleased.OnNext(SO.BuildingsService.GetBuilding(contextId));
        }

        public override string GetAmountText() => null;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorExplosion;
        public override bool HasImpactOn(BuildingModel building) => false;
    }

    /// <summary>
    /// Payload for OnExplosionRequested. The effect reference gives the handler access to
    /// killVillagers, destroyBuildings, range, speed, delay and the other settings.
    /// </summary>
    public class ExplosionRequest
    {
        public ExplosionEffectModel effect;
        public Vector3 center;

        public ExplosionRequest(
            ExplosionEffectModel effect,
            Vector3 center
        )
        {
            this.effect = effect;
            this.center = center;
        }
    }
}
