/*
 * A wiki slot for one building. Its name, icon, lock state and unlock level come from the building
 * model and the meta conditions service, and a click hands the slot to the callback given in
 * SetUp.
 */
using System;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiBuildingSlot : WikiSlot
    {
        public BuildingModel Building => building;
        
        private BuildingModel building;
        private Action<WikiBuildingSlot> callback;
        
        // --

        public void SetUp(BuildingModel building, Action<WikiBuildingSlot> callback)
        {
            // The building is stored before SetUpText and SetUpSlot because both reach it through
            // IsUnlocked, GetUnlockLevel and GetIcon.
            this.building = building;
            this.callback = callback;
            
            SetActive(true);            
            SetUpText(building.displayName.Text);
            SetUpSlot();
			SetAsLast();
        }

        protected override Sprite GetIcon() => building.icon;

        protected override bool IsUnlocked() => MetaConditionsService.IsUnlocked(building);
        
        protected override void OnClick() => callback(this);
        
        protected override int GetUnlockLevel() => MetaConditionsService.GetUnlockLevel(building);
    }
}
