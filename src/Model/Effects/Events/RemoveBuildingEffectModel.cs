/*
 * Destroys up to amount randomly picked buildings whose model is listed in possibleBuildings.
 * OnApply filters all current buildings with CanBeDrawn and shuffles them. It then sends a
 * BuildingDestructionRequest through the game blackboard for each of the first amount entries, so
 * the actual removal happens in the subscriber. Each request carries this effect, so the
 * subscriber can read turnIntoRuin, the visual effect and the news settings. GetNews builds the
 * news text from a building's display name.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Controller.Events;
using Rendania.Services.Monitors;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenuAttribute(menuName = "Rendania/Effects/Remove Building")]
    public class RemoveBuildingEffectModel : EffectModel
    {
        public BuildingModel[] possibleBuildings;
        public bool turnIntoRuin;
        public int amount;

        [Header("Optional")]
        public MapObjectEffect visualEffect;
        public bool publishNews;
        public LocaText news;
        public AlertSeverity newsSeverity = AlertSeverity.Warning;

        #region Properties

        public override bool IsPerk => false;

        protected override string FormatedDescription => GetText(description.key, GetAmountText());

        protected override string GetDescriptionInfo => "{0} - max amount";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            RemoveBuildings(FindAllPossibleBuildings());
        }

        private void RemoveBuildings(List<Building> candidates)
        {
            // Taking the first toRemove entries of a shuffled list draws without repetition. With
            // 5 candidates and amount 3, three distinct buildings go. With 2 candidates, both go.
            // An amount of 0 or less removes none.
            int toRemove = Mathf.Min(candidates.Count, amount);

            for (int i = 0; i < toRemove; i++)
            {
                RemoveBuilding(candidates[i]);
            }
        }

        /// <summary>
        /// Public; it sends one destruction request for the given building without the random draw
        /// or the CanBeDrawn filter.
        /// </summary>
        public void RemoveBuilding(Building building)
        {
            SO.GameBlackboardService.OnBuildingDestructionRequested.OnNext(
                CreateDestructionRequest(building)
            );
        }

        private BuildingDestructionRequest CreateDestructionRequest(Building building)
        {
            return new BuildingDestructionRequest
            {
                building = building,
                effect = this,
            };
        }

        public override string GetAmountText() => amount.ToString();

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;

        public string GetNews(Building building) => GetText(news.key, building.DisplayName);

        private List<Building> FindAllPossibleBuildings()
        {
            return SO.BuildingsService.Buildings.Values
                .Where(CanBeDrawn)
                .ToList()
                .Shuffle();
        }

        private bool CanBeDrawn(Building building)
        {
            // When the effect leaves a ruin, models that cannot be ruined are excluded. Without
            // turnIntoRuin this check is skipped.
            if (turnIntoRuin && !building.BuildingModel.canBeRuined)
            {
                return false;
            }

            if (!building.CanBeDestroyedByRandomEffects())
            {
                return false;
            }

            if (!possibleBuildings.Contains(building.BuildingModel))
            {
                return false;
            }

            return true;
        }
    }

    public class BuildingDestructionRequest
    {
        public Building building;
        public RemoveBuildingEffectModel effect;
    }
}
