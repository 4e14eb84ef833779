/*
 * Recipe asset pairing a water type with the amount and base time of one production.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Rain Catcher Recipe")]
    public class RainCatcherRecipeModel : RecipeModel, IPreviewableModel
    {
        public WaterModel water;
        public int amount;
        public float productionTime = 10f;
        
        Sprite IPreviewableModel.Icon => water.Icon;

        public override string GetProducedGood()
        {
            return water.good.Name;
        }

        public Good GetGood()
        {
            // Each call builds a new Good named after the water good, holding the configured
            // amount.
            return new Good(water.good.Name, amount);
        }
    }
}
