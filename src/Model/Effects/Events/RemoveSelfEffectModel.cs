/*
 * Removes the building the effect was applied to by calling Remove(false) on it. This happens only
 * when the context is a building that still exists. Other contexts are ignored, and a missing
 * building only logs a warning.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Remove Building - Self")]
    public class RemoveSelfEffectModel : EffectModel
    {
        #region Properties

        public override bool IsPerk => false;

        protected override string FormatedDescription => description.Text;

        protected override string GetDescriptionInfo => "{0} - max amount";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            if (!IsSupportedContext(contextType, EffectContextType.Building))
            {
                return;
            }

            // The context id can outlive its building, so existence is checked before GetBuilding.
            if (!SO.BuildingsService.HasBuilding(contextId))
            {
                Log.Warning($"Effect {Name} can't remove building {contextId} as it does not exist anymore!");
                return;
            }

            SO.BuildingsService.GetBuilding(contextId).Remove(false);
        }

        public override string GetAmountText() => null;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;
    }
}
