/*
 * Holds the editable configuration asset for a blight post: its profession, workplace list,
 * recipes, prefab, and tuning values for cyst burning, fuel, animation flags and storage. The
 * overrides pass these values to the shared upgradable building code. The recipe list decides
 * which goods the building reports as a source and at which grade.
 */
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.Services;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {
	[CreateAssetMenu(menuName = "Building/BlightPost")]
	public class BlightPostModel : UpgradableBuildingModel {

		const string CategoryBlightPost = "BlightPost";

		public ProfessionModel profession;
		public WorkplaceModel[] workplaces;
		public BlightPostRecipeModel[] recipes;

		public BlightPost prefab;

		public override Building Prefab => prefab;
		public override ProfessionModel Profession => profession;
		public override bool IsProductionBuilding => true;
		/// <summary>
		/// Each entry is one worker slot, and BlightPostState sizes its worker and production
		/// arrays from this same array.
		/// </summary>
		public override int WorkplacesCount => workplaces.Length;

		public float timePerCyst = 4f;
		public int fuelPerCyst = 10;
		public string animWaitFlag = "Flamethrower_Idle";
		public string animFightFlag = "Flamethrower_Fire";
		public int maxStorage = 4;

		public override bool IsSourceOf(GoodModel good) {
			return recipes.Any(r => r.producedGood.good == good);
		}

		public override RecipeGradeModel GetGradeOf(GoodModel good) {
			// First throws InvalidOperationException when no recipe yields the good, while
			// IsSourceOf answers the same question without throwing.
			return recipes.First(r => r.producedGood.good == good).grade;
		}

		public void AddWorkplace() {
			workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
		}

	}
}
