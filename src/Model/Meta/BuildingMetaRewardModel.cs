/*
 * Unlocks a building for meta progression. Consuming adds the building's name to the meta content
 * list once and rebuilds embark bonuses. Workshops and institutions can also be clicked, which
 * pushes a building preview request onto the blackboard.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Meta
{
    [CreateAssetMenu(menuName = "Rendania/Meta Rewards/Building")]
    public class BuildingMetaRewardModel : MetaRewardModel
    {
        public BuildingModel building;

        public override string DisplayName => building.displayName.Text;

        public override string Description => building.Description;

        public override Sprite Icon => building?.icon;

        public override bool IsPerk => true;

        public override bool CanInteract => HasPreview();

        protected override void OnConsume()
        {
            // A building absent from settings is logged as an error and skipped, so neither the
            // content list nor the embark bonuses change.
            if (!SO.Settings.ContainsBuilding(building.Name))
            {
                Log.Error(building.Name + " is inactive but set as a reward!");
                return;
            }

            // This guard keeps names unique, but RebuildEmbarkBonuses still runs when the name was
            // already present.
            if (!SO.MetaStateService.Content.buildings.Contains(building.Name))
                SO.MetaStateService.Content.buildings.Add(building.Name);

            SO.MetaStateService.RebuildEmbarkBonuses();
        }

        public override string GetAmountText() => null;

        public override void Interact() => SO.BlackboardService.OnBuildingPreviewRequested.OnNext(building);

        private bool HasPreview() => building is WorkshopModel or InstitutionModel;
    }
}
