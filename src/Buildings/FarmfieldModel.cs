/*
 * Asset definition for farm fields: it points to the Farmfield prefab and reports no profession
 * and no production-building role.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Farmfield")]
    public class FarmfieldModel : BuildingModel
    {
        [Header("Prefab")]
        public Farmfield prefab;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => null;
        public override bool IsProductionBuilding => false;
    }
}
