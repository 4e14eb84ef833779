/*
 * Marks a spawn-building-on-death perk as active. On apply it adds its Name to a list in the
 * effects state, and on removal it takes it out; the effect itself spawns nothing. The description
 * is filled with the building's name and the chance as a percentage.
 */
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.Services.Config;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Spawn Building On Death")]
    public class SpawnBuildingOnDeathEffectModel : EffectModel
    {
        /// <summary>
        /// Probability from 0 to 1. GetAmountText shows it as a percentage, and GetFloatAmount
        /// returns it unchanged.
        /// </summary>
        [Range(0f, 1f)] public float chance = 1f;
        public BuildingModel building;
        public bool publishNews;
        public LocaText news;

        #region Properties

        public override bool IsPerk => true;

        public override bool IsPositive => false;

        protected override string FormatedDescription => GetText(description.key, building.Name, GetAmountText());

        protected override string GetDescriptionInfo => "{0} - building, {1} - chance in %";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            // Apply and remove should be balanced, because the entry is identified only by Name.
            SO.StateService.Effects.spawnBuildingOnDeathEffects.Add(Name);
        }

        protected override void OnRemove(EffectContextType contextType, int contextId)
        {
            SO.StateService.Effects.spawnBuildingOnDeathEffects.Remove(Name);
        }

        public override string GetAmountText() => GetPercentage(chance);
        public override string GetRawAmountText() => GetPercentage(chance, false, false);
        public override float GetFloatAmount() => chance;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;

        private bool HasUnsupportedSize() => building != null && building.size != Vector2Int.one;
    }
}
