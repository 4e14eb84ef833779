/*
 * Counts free housing places by summing GetPlacesLeft over every placed house whose model appears
 * in houses. GetAmountFor also requires CanHouse for the race, and an empty houses array gives 0.
 */
using Rendania.Buildings;
using System.Linq;
using UnityEngine;


namespace Rendania.Model.Needs
{
    [CreateAssetMenu(menuName = "Needs/House Presentation")]
    public class HousePresentationModel : NeedPresentationModel
    {
        public HouseModel[] houses;
        
        public override bool IsGoodBased => false;
        
        public override int GetAmount()
        {
            return SO.BuildingsService.Houses.Values.Sum(h =>
                houses.Contains(h.model) ? h.GetPlacesLeft() : 0);
        }

        public override int GetAmountFor(RaceModel race)
        {
            return SO.BuildingsService.Houses.Values.Sum(h =>
                houses.Contains(h.model) && h.CanHouse(race) ? h.GetPlacesLeft() : 0);
        }

        /// <summary>
        /// GetIcon calls this only when overrideIcon is null, so for this type it returns null
        /// then.
        /// </summary>
        protected override Sprite GetDynamicIcon() => overrideIcon;

    }
}
