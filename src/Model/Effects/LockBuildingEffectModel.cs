/*
 * Locks one building through GameContentService.Lock when applied. Only OnApply is written in this
 * class; removal behaviour comes from EffectModel.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Lock Building" )]
    public class LockBuildingEffectModel : EffectModel
    {

        public override bool IsPerk => false;
        public override bool IsPositive => false;
        /// <summary>
        /// Uses the localization key through GetText, not TryFormat on description.Text. With no
        /// building set, the name slot gets null instead of throwing.
        /// </summary>
        protected override string FormatedDescription => GetText( description.key, building?.displayName );
        protected override string GetDescriptionInfo => "{0} - building name";


        public BuildingModel building;


        protected override void OnApply( EffectContextType contextType, int contextId ) => SO.GameContentService.Lock( building );


        public override string GetAmountText() => "";
        /// <summary>
        /// Shows the locked building's own icon, or null when no building is set.
        /// </summary>
        protected override Sprite GetDefaultIcon() => building?.icon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorBuildings;

        /// <summary>
        /// The parameter hides the building field, and the method returns false even for the locked
        /// building.
        /// </summary>
        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
