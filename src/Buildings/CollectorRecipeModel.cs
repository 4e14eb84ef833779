/*
 * Recipe asset pairing a base production time with the good it yields; its preview icon is that
 * good's icon, or null when no good is set.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Collector Recipe")]
    public class CollectorRecipeModel : RecipeModel, IPreviewableModel
    {
        public float productionTime = 10;
        public GoodRef producedGood;

        Sprite IPreviewableModel.Icon => producedGood.good?.icon;

        public override string GetProducedGood() => producedGood.Name;
    }
}
