/*
 * Starts a reward chase at a building. On apply it converts the context building's center to a
 * grid field and publishes a RewardChaseRequest with that field and this effect, which gives the
 * subscriber access to time, possibleRewards and the news settings. Non-building contexts are
 * ignored, and a building that no longer exists only logs a warning.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Reward Chase")]
    public class RewardChaseEffectModel : BaseSimpleEffectModel
    {
        public float time = 60f;
        public RelicModel[] possibleRewards;
        public bool publishNews;
        public LocaText news;

        #region Properties

        public override bool IsPositive => true;

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            if (SO.BuildingsService.HasBuilding(contextId))
            {
                SO.GameBlackboardService.OnRewardChaseRequested.OnNext(
                    CreateRequest(SO.BuildingsService.GetBuilding(contextId).Center));
            }
            else
            {
                Log.Warning($"{this} building context no longer exist!");
            }
        }

        private RewardChaseRequest CreateRequest(
            Vector3 center
        )
        {
            return new RewardChaseRequest
            {
                field = center.ToGrid(),
                effect = this,
            };
        }

        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonPositive;
    }

    /// <summary>
    /// Payload for OnRewardChaseRequested. The field is in grid coordinates, not world space.
    /// </summary>
    public class RewardChaseRequest
    {
        public RewardChaseEffectModel effect;
        public Vector2Int field;
    }
}
