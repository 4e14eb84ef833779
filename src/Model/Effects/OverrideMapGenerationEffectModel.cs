/*
 * Sets EffectsService.MapGenerationOverride to the assigned generation config when applied. Only
 * OnApply is written here, so this class never clears the override.
 */
using Rendania.Buildings;
using Rendania.Controller.Generator;
using Rendania.Model.Meta;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Override Map Generation" )]
    public class OverrideMapGenerationEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override string GetAmountText() => null;
        protected override Sprite GetDefaultIcon() => overrideIcon;


        /// <summary>
        /// Stored as the override's new value; an unassigned field sets it to null.
        /// </summary>
        public BiomGenerationModel generationConfig;


        /// <summary>
        /// Replaces whatever value the override held, so the most recently applied config is the
        /// one left in place.
        /// </summary>
        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.MapGenerationOverride.Value = generationConfig;


        protected override Color GetTypeColor() => GetDefaultColor();

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
