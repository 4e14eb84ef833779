/*
 * Requests a flood of the roads by publishing this effect on the blackboard, so the subscriber can
 * read duration and the news settings from it. No context is used and no state is kept, so removal
 * does nothing.
 */
using Rendania.Buildings;
using Rendania.Services.Monitors;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Roads Flood")]
    public class RoadsFloodEffectModel : EffectModel
    {
        public float duration = 10f;
        public bool publishNews;
        public LocaText news;
        public LocaText newsDescription;
        public AlertSeverity newsSeverity = AlertSeverity.Warning;

        #region Properties

        public override bool IsPerk => false;

        public override bool IsPositive => false;

        #endregion

        /// <summary>
        /// The context is not checked, so the request goes out for any context type.
        /// </summary>
        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            SO.GameBlackboardService.OnRoadsFloodRequested.OnNext(this);
        }

        protected override void OnRemove(EffectContextType contextType, int contextId)
        {
        }

        public override string GetAmountText() => null;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;
    }
}
