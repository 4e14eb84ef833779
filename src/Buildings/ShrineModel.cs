/*
 * Building asset for shrines, holding a prefab and the effect groups under the Shrine category. It
 * reports no profession and is not a production building.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Shrine")]
    public class ShrineModel : BuildingModel
    {
        private const string CategoryShrine = "Shrine";

        [Category(CategoryShrine)]
        public Shrine prefab;

        [Category(CategoryShrine)]
        public ShrineEffectsModel[] effects;
        public override Building Prefab => prefab;
        public override ProfessionModel Profession => null;

        public override bool IsProductionBuilding => false;
    }
}
