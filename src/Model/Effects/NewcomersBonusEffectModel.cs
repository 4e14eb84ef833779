/*
 * Grants a flat newcomers bonus through EffectsService.GrantNewcomersBonus while applied. On
 * removal it withdraws the bonus by granting -amount. The label and the description text use
 * signed and unsigned custom formats of the same integer.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Newcomers Bonus" )]
    public class NewcomersBonusEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// A negative amount, which the inspector range allows, turns this into a penalty.
        /// </summary>
        public override bool IsPositive => amount > 0;
        protected override string FormatedDescription => TryFormat( description.Text, GetRawAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount";


        /// <summary>
        /// The inspector keeps amount between -5 and 5; values set from code are not clamped.
        /// </summary>
        [Range( -5, 5 )]
        public int amount = 1;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.GrantNewcomersBonus( amount );


        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.GrantNewcomersBonus( -amount );


        /// <summary>
        /// For example, 2 gives "+2" and -2 gives a hyphen then "2"; the hyphen is written into the
        /// negative section.
        /// </summary>
        public override string GetAmountText() => $"{amount:+0;‑0;}";
        /// <summary>
        /// Digits only, so -2 and 2 both give "2" for the description.
        /// </summary>
        public override string GetRawAmountText() => $"{amount:0;0;}";
        public override int GetIntAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorNewcomersRaceBonus;

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
