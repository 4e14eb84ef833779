/*
 * Configures the VillagerHousedInUpgradedHouse trigger with a target house model, an optional
 * fallback model, a villager count and one specific upgrade slot. IsMatching tests a live house
 * against these settings. The count feeds the description and amount getters.
 */
using System;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class VillagerHousedInUpgradedHouseHook : HookLogic
    {
        public HouseModel house;
        [AllowedNull]
        public HouseModel fallbackHouse;
        public Int32 villagersAmount = 1;
        public Int32 upgradeLevel;
        public Int32 upgradeIndex;

        public override HookLogicType Type => HookLogicType.VillagerHousedInUpgradedHouse;
        protected override String FormatedDescription => TryFormat(description.Text, villagersAmount);
        protected override String GetDescriptionInfo => "{0} - villagers amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return true;
        }

        public override String GetAmountText()
        {
            return villagersAmount.ToString();
        }

        public override Int32 GetIntAmount()
        {
            return villagersAmount;
        }

        /// <summary>
        /// Checks the model first, then whether the house has reached upgradeLevel. It then reads
        /// the flag for slot upgradeIndex at that level. For example, upgradeLevel 1 and index 0 on
        /// a level-2 house return upgrades[1][0].
        /// </summary>
        public Boolean IsMatching(House house)
        {
            if (house.model != this.house && house.model != fallbackHouse) return false;
            if (house.UpgradableState.level < upgradeLevel) return false;
            return house.UpgradableState.upgrades[upgradeLevel][upgradeIndex];
        }
    }
}
