/*
 * Configures a camp asset: profession, workplaces, recipes, prefab, storage capacity and gathering
 * radius. The overrides expose these values to the shared building code. Each recipe's reference
 * good decides which goods the camp reports as a source and at which grade.
 */
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings {

	[CreateAssetMenu(menuName = "Building/Camp")]
	public class CampModel : UpgradableBuildingModel {

		const string CategoryCamp = "Camp";

		public ProfessionModel profession;
		public WorkplaceModel[] workplaces;
		public CampRecipeModel[] recipes;

		public Camp prefab;
		public int maxStorage = 4;
		/// <summary>
		/// CampView draws this value as the gathering area radius, and the inspector limits it to
		/// the range 1 to 20.
		/// </summary>
		[Range(1, 20)]
		public float maxDistance = 6;

		public override Building Prefab => prefab;
		public override ProfessionModel Profession => profession;
		public override bool IsProductionBuilding => true;
		public override bool HasProductionStorage => true;
		
		public override int WorkplacesCount => workplaces.Length;

		public override bool IsSourceOf(GoodModel good) {
			return recipes.Any(r => r.refGood.good == good);
		}

		public override RecipeGradeModel GetGradeOf(GoodModel good) {
			// First throws when no recipe matches, so IsSourceOf can be used to check beforehand.
			return recipes.First(r => r.refGood.good == good).grade;
		}

		public void AddWorkplace() {
			workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
		}

	}
}
