/*
 * Attaches a villager perk to one need while applied and detaches it on removal, both through
 * NeedsService keyed by the need's and the perk's Names. Both the positive flag and the icon come
 * from the perk. CanBeDrawn also requires at least one revealed race to have the need.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Need Perk" )]
    public class NeedPerkEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// Delegated to the perk, so the same effect type is good or bad depending on the assigned
        /// perk.
        /// </summary>
        public override bool IsPositive => perk.isPositive;
        /// <summary>
        /// Fills three slots (need name, perk name and perk description), so need and perk must
        /// both be set.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, need.DisplayName,
            perk.displayName,
            perk.Description );

        protected override string GetDescriptionInfo => "{0} - need name, {1} - perk name, {2} - perk description";


        public NeedModel need;
        public VillagerPerkModel perk;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.NeedsService.AddPerk( need.Name, perk.Name );

        /// <summary>
        /// Passes the same pair of Names as OnApply, so the perk added there is the one removed.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.NeedsService.RemovePerk( need.Name, perk.Name );

        public override string GetAmountText() => null;
        /// <summary>
        /// Returns null when no perk is assigned.
        /// </summary>
        protected override Sprite GetDefaultIcon() => perk?.Icon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorNeedPerk;

        public override bool HasImpactOn( BuildingModel building ) => false;

        /// <summary>
        /// Any stops at the first revealed race with the need; with no revealed races, the effect
        /// cannot be drawn.
        /// </summary>
        public override bool CanBeDrawn() =>
            base.CanBeDrawn() && SO.RacesService.ReaveledRaces.Any( CanFeelNeed );

        /// <summary>
        /// Used as the predicate for Any above.
        /// </summary>
        private bool CanFeelNeed( RaceModel arg ) => arg.HasNeed( need );
    }
}
