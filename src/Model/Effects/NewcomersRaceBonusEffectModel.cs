/*
 * Grants a newcomers bonus for one race, keyed by the race's Name, while applied. On removal it
 * withdraws the bonus by granting -amount for the same race. The description chooses the plural or
 * singular race name by amount. IsUnlocked also requires the race to be present while a game is
 * active.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Newcomers Race Bonus" )]
    public class NewcomersRaceBonusEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;
        /// <summary>
        /// For example, amount 1 picks displayName, while 2 or more picks pluralName; race must be
        /// set.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, amount > 1 ? race.pluralName.Text : race.displayName.Text, amount);
        protected override string GetDescriptionInfo => "{0} - race name, {1} - amount";


        public RaceModel race;
        /// <summary>
        /// Within the inspector range of 1 to 10, IsPositive is always true; only a value set from
        /// code could make it false.
        /// </summary>
        [Range(1,10)]
        public int amount = 4;

        protected override void OnApply(
            EffectContextType contextType,
            int contextId ) =>
            SO.EffectsService.GrantNewcomersRaceBonus( race.Name, amount );


        protected override void OnRemove(
            EffectContextType contextType,
            int contextId ) =>
            SO.EffectsService.GrantNewcomersRaceBonus( race.Name, -amount );


        /// <summary>
        /// Signed display, for example "+4".
        /// </summary>
        public override string GetAmountText() => $"{amount:+0;‑0;}";
        public override int GetIntAmount() => amount;
        protected override Sprite GetDefaultIcon() => race?.icon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorNewcomersRaceBonus;

        public override bool HasImpactOn( BuildingModel building ) => false;

        /// <summary>
        /// Outside an active game only the base conditions apply; during a game, HasRace must also
        /// pass.
        /// </summary>
        public override bool IsUnlocked() =>
            base.IsUnlocked() && (!IsGameActive || SO.RacesService.HasRace( race ));
    }
}
