/*
 * Asset describing one road type: its level, prefab, icon prefab, placement sound, texture
 * position, modificator and path tag. Roads have no profession and are not production buildings.
 */
using Rendania.Model;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Road")]
    public class RoadModel : BuildingModel
    {
        private const string RoadCategory = "Road";

        public int level;
        public Road prefab;
        public GameObject iconGenerationPrefab;
        public SoundRef placedSound;
        public Vector2Int texturePosition;
        public float modificator = 1.5f;
        public uint pathTag = 1;

        public override Building Prefab => prefab;

        public override ProfessionModel Profession => null;

        public override bool IsProductionBuilding => false;
    }
}
