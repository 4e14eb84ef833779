/*
 * Registers this effect by Name in the effects state's spawnDepositOnDeathEffects while it is
 * applied, and takes it out on removal. The state therefore records which spawn-deposit-on-death
 * perks are active; the effect itself spawns nothing. The description is filled with the deposit's
 * name and the chance as a percentage.
 */
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services.Config;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Spawn Deposit On Death")]
    public class SpawnDepositOnDeathEffectModel : EffectModel
    {
        /// <summary>
        /// Probability from 0 to 1, shown as a percentage in texts and returned unchanged by
        /// GetFloatAmount.
        /// </summary>
        [Range(0f, 1f)] public float chance = 1f;
        public ResourceDepositModel deposit;
        public bool publishNews;
        public LocaText news;

        #region Properties

        public override bool IsPerk => true;

        public override bool IsPositive => true;

        protected override string FormatedDescription => GetText(description.key, deposit.Name, GetAmountText());

        protected override string GetDescriptionInfo => "{0} - building, {1} - chance in %";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            // Apply and remove should be balanced, because the entry is identified only by Name.
            SO.StateService.Effects.spawnDepositOnDeathEffects.Add(Name);
        }

        protected override void OnRemove(EffectContextType contextType, int contextId)
        {
            SO.StateService.Effects.spawnDepositOnDeathEffects.Remove(Name);
        }

        public override string GetAmountText() => GetPercentage(chance);
        public override string GetRawAmountText() => GetPercentage(chance, false, false);
        public override float GetFloatAmount() => chance;

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;

        private bool HasUnsupportedSize() => deposit != null && deposit.size != Vector2Int.one;
    }
}
