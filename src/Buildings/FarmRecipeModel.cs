/*
 * Describes one farm crop as a Unity asset: the good it yields, its plant visual, its planting and
 * harvest durations, and the animator flags used for each step.
 */
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Farm Recipe")]
    public class FarmRecipeModel : RecipeModel, IPreviewableModel
    {
        public GoodRef producedGood;
        
        [Header("View")]
        public PlantView plant;
        public float plantingTime = 5f;
        public float harvestTime = 5f;
        public string plantingAnimFlag = "Using";
        public string harvestingAnimFlag = "Using";

        Sprite IPreviewableModel.Icon => producedGood.good?.icon;

        public override string GetProducedGood() => producedGood.Name;
    }
}
