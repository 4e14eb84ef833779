/*
 * Spawns amount villagers of one race when applied, with one SpawnNewVillager call each. The
 * description chooses the race's plural or singular name from the amount. IsUnlocked also requires
 * that race to be present while a game is active.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/New Villagers" )]
    public class NewVillagersEffectModel : EffectModel
    {

        public override bool IsPerk => false;
        public override bool IsPositive => true;
        /// <summary>
        /// For example, amount 4 uses pluralName and amount 1 uses displayName; slot {1} receives
        /// the number.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text,
            amount > 1 ? race.pluralName.Text : race.displayName.Text, amount );
        protected override string GetDescriptionInfo => "{0} - race name, {1} - amount";


        public RaceModel race;

        [Range( 1, 10 )]
        public int amount = 4;

        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            for ( int i = 0; i < amount; i++ )
            {
                SO.VillagersService.SpawnNewVillager( race );
            }
        }


        public override string GetAmountText() => amount.ToString();
        public override int GetIntAmount() => amount;
        /// <summary>
        /// Returns null when no race is assigned.
        /// </summary>
        protected override Sprite GetDefaultIcon() => race?.icon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorVillagers;

        public override bool HasImpactOn( BuildingModel building ) => false;

        /// <summary>
        /// Outside an active game the race check is skipped; during a game, HasRace must also pass.
        /// </summary>
        public override bool IsUnlocked() =>
            base.IsUnlocked() && (!IsGameActive || SO.RacesService.HasRace( race ));
    }
}
