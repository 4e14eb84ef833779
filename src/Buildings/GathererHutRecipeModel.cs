/*
 * Recipe asset for a gatherer hut. It holds the gathered good, whose name keys the deposit lookup,
 * a grade text and a base production time, and it exposes the good's icon for previews.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Gatherer Hut Recipe")]
    public class GathererHutRecipeModel : RecipeModel, IPreviewableModel
    {
        public GoodRef refGood;
        public LocaText gradeDesc;
        public float productionTime = 10f;

        Sprite IPreviewableModel.Icon => refGood.good?.icon;

        public override string GetProducedGood() => refGood.Name;
        public override string GetGradeDescription() => GetText(gradeDesc.key);
    }
}
