/*
 * Adds an integer amount to the shared newYearEffectMultiplayer in the state's effects while
 * applied, and subtracts it on removal, so stacked copies sum. The amount is multiplied by 100
 * before GetPercentage formats it. That same text fills the description.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/New Year Effect Multiplayer" )]
    public class NewYearEffectMultiplayerEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// Only a negative amount counts as positive.
        /// </summary>
        public override bool IsPositive => amount < 0;
        /// <summary>
        /// Uses GetAmountText, so the description shows the same percentage as the label.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, GetAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount as %";


        /// <summary>
        /// Has no default, so an asset left at 0 changes nothing.
        /// </summary>
        public int amount;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newYearEffectMultiplayer += amount;

        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newYearEffectMultiplayer -= amount;

        /// <summary>
        /// Multiplies by 100 before formatting; for example, amount 1 passes 100 to GetPercentage.
        /// </summary>
        public override string GetAmountText() => GetPercentage( amount * 100 );
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorNewYearEffectMultiplayer;
        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
