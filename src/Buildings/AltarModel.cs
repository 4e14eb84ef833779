/*
 * Altar asset: it supplies the prefab to spawn, has no profession and is not a production
 * building.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Altar")]
    public class AltarModel : BuildingModel
    {
        private const string CategoryAltar = "Altar";

        public Altar prefab;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => null;
        public override bool IsProductionBuilding => false;
    }
}
