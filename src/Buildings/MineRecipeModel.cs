/*
 * Defines a mine recipe: the good produced, chance-based extra goods, and a base production time
 * in seconds of game time.
 */
using Rendania.Model;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Mine Recipe")]
    public class MineRecipeModel : RecipeModel, IPreviewableModel
    {
        public GoodRef producedGood;
        /// <summary>
        /// Each entry is rolled separately when a production finishes, and stored only on success.
        /// </summary>
        public GoodRefChance[] extraProduction;
        public float productionTime = 10f;

        Sprite IPreviewableModel.Icon => producedGood.good?.icon;

        public override string GetProducedGood() => producedGood.Name;
    }
}
