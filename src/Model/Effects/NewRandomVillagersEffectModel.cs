/*
 * Spawns amount new villagers when applied, and picks the race separately for each villager with
 * RacesService.GetRandom, so one batch can mix races. Only OnApply is written here.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/New Random Villagers" )]
    public class NewRandomVillagersEffectModel : EffectModel
    {

        public override bool IsPerk => false;
        public override bool IsPositive => true;
        /// <summary>
        /// The description receives the integer itself rather than a formatted string.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, amount );
        protected override string GetDescriptionInfo => "{0} - amount";

        /// <summary>
        /// The inspector limits amount to 1 through 10; values set from code are not clamped.
        /// </summary>
        [Range( 1, 10 )]
        public int amount = 4;


        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            for ( int i = 0; i < amount; i++ )
            {
                // GetRandom runs inside the loop, once per villager.
                SO.VillagersService.SpawnNewVillager( SO.RacesService.GetRandom() );
            }
        }


        public override string GetAmountText() => amount.ToString();
        public override int GetIntAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorVillagers;

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
