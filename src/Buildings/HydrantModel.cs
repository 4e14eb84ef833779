/*
 * Asset for a hydrant type: a prefab and a flag that lets it open its panel when picked. It has no
 * profession and is not a production building.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Hydrant")]
    public class HydrantModel : BuildingModel
    {
        #region Public

        public bool showPanel;

        #endregion

        #region Private

        const string CategoryHydrant = "Hydrant";

        #endregion

        #region MB

        [Header("Prefab")]
        public Hydrant prefab;

        public override Building Prefab => prefab;

        public override ProfessionModel Profession => null;
        public override bool IsProductionBuilding => false;

        #endregion
    }
}
