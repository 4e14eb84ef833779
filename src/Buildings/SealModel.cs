/*
 * Asset for a seal: prefab, final dialogue, effect levels and kit levels. Seal state kits line up
 * by position with kitsLevels. A seal has no profession and is not a production building.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Seal")]
    public class SealModel : BuildingModel
    {
        private const string CategorySeal = "Seal";
        private const string CategoryEffects = "Effects";

        public Seal prefab;

        public LocaText finalDialogue;

        public SealEffectLevel[] effectsLevels;

        public SealKitModel[] kitsLevels;

        public override Building Prefab => prefab;

        public override ProfessionModel Profession => null;

        public override bool IsProductionBuilding => false;
    }
}
