/*
 * Defines a recipe asset that pairs a served need with an optional required good, and a small
 * status record pairing a good with an active flag.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Institution Recipe")]
    public class HearthNeedRecipeModel : SO, IPreviewableModel
    {
        public NeedModel servedNeed;
        public bool isGoodConsumed;
        public GoodRef requiredGood;
        /// <summary>
        /// Yields null when either the need or its presentation is unassigned.
        /// </summary>
        Sprite IPreviewableModel.Icon => servedNeed?.presentation?.GetIcon();
        private string NewName { get => Name; set => Rename(value); }
    }

    public class RecipeStatus
    {
        public Good good;
        public bool isActive;

        public RecipeStatus(Good good, bool isActive)
        {
            this.good = good;
            this.isActive = isActive;
        }
    }
}
