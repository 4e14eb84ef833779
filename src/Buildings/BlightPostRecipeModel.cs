/*
 * Describes one blight post recipe asset: the good it yields, the alternative ingredient sets it
 * consumes and its base production time. The produced good's icon is exposed for previews.
 */
using Rendania.Model;
using System.Linq;
using UnityEngine;

namespace Rendania.Buildings {

	[CreateAssetMenu(menuName = "Rendania/Recipe/BlightPost Recipe")]
	public class BlightPostRecipeModel : RecipeModel, IPreviewableModel {

		public GoodRef producedGood;
		public GoodsSet[] requiredGoods;
		public float productionTime = 10f;

		Texture G => grade?.textIcon.texture;

		public Sprite Icon => producedGood.good?.icon;

		/// <summary>
		/// Returns true when two non-empty ingredient sets start with the same good. With zero or
		/// one set there is nothing to compare, so the result is false.
		/// </summary>
		bool RequiredGoodsNotValid() {

			if (requiredGoods == null || requiredGoods.Length <= 1) {
				return false;
			}

			foreach (GoodsSet set in requiredGoods) {
				if (set.goods.Length == 0) {
					continue;
				}
				var count = requiredGoods.Count(r => {
					if (r.goods.Length == 0) {
						return false;
					}
					return r.goods.First().good == set.goods.First().good;
				});
				if (count > 1) {
					return true;
				}
			}

			return false;
		}

		public override string GetProducedGood() {
			return producedGood.Name;
		}

	}
}
