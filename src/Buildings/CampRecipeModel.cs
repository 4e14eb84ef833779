/*
 * Describes one camp recipe: the reference good it gathers and its base production time. Camp
 * passes that time through the effects service to get the actual duration.
 */
using Rendania.Model;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Buildings {
	[CreateAssetMenu(menuName = "Rendania/Recipe/Camp Recipe")]
	public class CampRecipeModel : RecipeModel, IPreviewableModel {

		public GoodRef refGood;
		public float productionTime = 10f;

		public string RefGood => refGood.Name;

		Sprite IPreviewableModel.Icon => refGood.good?.icon;

		public override string GetProducedGood() {
			return refGood.Name;
		}

	}
}
