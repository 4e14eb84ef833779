/*
 * Asset for a decoration building. A tiered decoration takes its colour and, unless
 * forceOwnConstructionGoods is set, its construction cost from its tier, with the cost scaled by
 * the decoration score. A score above 1 is also appended to the description.
 */
using Rendania.Model;
using System.Linq;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Decoration")]
    public class DecorationModel : UpgradableBuildingModel
    {
        private const string CategoryDecoration = "Decoration";


        public bool hasDecorationTier = true;
        public bool forceOwnConstructionGoods;
        public DecorationTier tier;
        public int decorationScore = 1;
        public bool showPanel;
        public EffectModel[] activeEffects;
        public bool stackEffects;
        public Decoration prefab;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => null;
        public override bool IsProductionBuilding => false;
        /// <summary>
        /// Untiered decorations fall back to the base colour.
        /// </summary>
        public override UnityEngine.Color Color => hasDecorationTier ? tier.color : base.Color;
        public override string Description => GetDescription();


        private string GetDescription()
        {
            // A score of 1 or less adds no score text.
            if (decorationScore <= 1)
                return description.Text;

            return description.Text + " " + GetText("Building_Decorations_ScoreCount", decorationScore);
        }


        public override Good[] GetRequiredGoods(float rate)
        {
            if (!hasDecorationTier || forceOwnConstructionGoods)
                return base.GetRequiredGoods(rate);

            // Each reference good of the tier is scaled by rate and by decorationScore, so a score
            // of 4 at rate 1 makes every reference amount four times larger.
            return tier.referenceCost.Select(r => r.ToGood() * rate * decorationScore).ToArray();
        }
    }
}
