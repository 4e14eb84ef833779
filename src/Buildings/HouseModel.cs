/*
 * Asset describing a house type: its base capacity, level, housed races, served needs, cyst count
 * and prefab. It has no profession and is not a production building.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/House")]
    public class HouseModel : UpgradableBuildingModel
    {
        #region Public

        public int housingPlaces;
        public int level;

        #endregion

        #region Private

        const string CategoryHouse = "House";

        #endregion

        #region MB

        public RaceModel[] housingRaces;

        public NeedModel[] servedNeeds;

        public int cystsAmount = 3;

        public override Building Prefab => prefab;
        public House prefab;

        public override ProfessionModel Profession => null;
        public override bool IsProductionBuilding => false;

        #endregion

        #region Api

        public override string Description => GetText(description.key, GetRuntimeHousingPlaces());

        /// <summary>
        /// During a game the description shows capacity after effects; outside one it falls back to
        /// the base housingPlaces.
        /// </summary>
        int GetRuntimeHousingPlaces()
        {
            if (IsGameActive)
            {
                return SO.EffectsService.GetHouseCapacity(this);
            }

            return housingPlaces;
        }

        #endregion
    }
}
