/*
 * Defines an institution recipe: the need it serves, whether its goods are consumed, and the goods
 * it requires. It returns no produced good, and its preview icon comes from the served need.
 */
using Rendania.Model;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Institution Recipe")]
    public class InstitutionRecipeModel : RecipeModel, IPreviewableModel
    {
        public NeedModel servedNeed;
        public bool isGoodConsumed;
        public GoodsSet requiredGoods;

        /// <summary>
        /// Null-conditional steps let a recipe without a need or presentation yield a null icon.
        /// </summary>
        Sprite IPreviewableModel.Icon => servedNeed?.presentation?.GetIcon();

        /// <summary>
        /// Inspector-only field; assigning it calls Rename, and the delayed attribute applies it
        /// once editing ends.
        /// </summary>
        [ShowInInspector, DelayedProperty, PropertyOrder(1010)] string NewName
        {
            get => Name;
            set => Rename(value);
        }

        public override string GetProducedGood()
        {
            return null;
        }
    }
}
