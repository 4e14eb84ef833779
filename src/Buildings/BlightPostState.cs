/*
 * Holds the serializable save state for a blight post and its recipes. BlightPostState sizes its
 * worker and production arrays from the model's workplaces and starts with empty ingredient and
 * product storage. BlightPostRecipeState turns each recipe's ingredient sets into a jagged array
 * of IngredientState entries, with allowed flags taken from the construction switches.
 * BlightPostProductionState records one worker's current product and ingredients.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Services;
using Rendania.Services.Events;
using Newtonsoft.Json;
using UnityEngine.Assertions;

namespace Rendania.Buildings {

	[System.Serializable]
	public class BlightPostState : ProductionBuildingState {

		public int[] workers;

		public BlightPostProductionState[] production;
		public GoodsCollection ingredientsStorage;
		public BuildingGoodsCollection productionStorage;

		public List<BlightPostRecipeState> recipes;

		/// <summary>
		/// Newtonsoft.Json uses this private constructor when loading a save and then fills the
		/// fields from the saved data.
		/// </summary>
		[JsonConstructor]
		private BlightPostState() { }

		public BlightPostState(
			BlightPostModel model,
			List<BlightPostRecipeState> initialRecipes,
			int id,
			int rotation,
			Good[] requiredGoods
		) : base(model, id, rotation, requiredGoods) {
			// Both arrays are indexed by workplace slot, so their lengths must match the model's
			// workplaces.
			production = new BlightPostProductionState[model.workplaces.Length];
			workers = new int[model.workplaces.Length];
			ingredientsStorage = new GoodsCollection();
			productionStorage = new BuildingGoodsCollection();
			recipes = initialRecipes;
		}

	}

	public class BlightPostRecipeState : RecipeState {

		public string productName;
		public int[] lastIngredientsUsed;
		public IngredientState[][] ingredients;

		public BlightPostRecipeState() { }

		public BlightPostRecipeState(
			BlightPostRecipeModel model,
			bool firstIngredientEnabled,
			bool secondaryIngredientsEnabled,
			bool allRecipesEnabled
		) {
			this.model = model.Name;
			productName = model.producedGood.Name;
			// Holds one entry per ingredient set in the recipe model.
			lastIngredientsUsed = new int[model.requiredGoods.Length];
			ingredients = CreateAlIngredients(model, firstIngredientEnabled, secondaryIngredientsEnabled);
			active = allRecipesEnabled;
		}

		static IngredientState[][] CreateAlIngredients(
			BlightPostRecipeModel model,
			bool firstIngredientEnabled,
			bool secondaryIngredientsEnabled
		) {
			IngredientState[][] ingredientsStates = new IngredientState[model.requiredGoods.Length][];
			for (int i = 0; i < model.requiredGoods.Length; i++) {
				ingredientsStates[i] = CreateIngredientStateFor(
					model.requiredGoods[i].goods,
					firstIngredientEnabled,
					secondaryIngredientsEnabled
				);
			}
			return ingredientsStates;
		}

		static IngredientState[] CreateIngredientStateFor(
			GoodRef[] goods,
			bool firstIngredientEnabled,
			bool secondaryIngredientsEnabled
		) {
			IngredientState[] ingredientStates = goods.Select(g => new IngredientState {
					good = g.ToGood(),
					allowed = secondaryIngredientsEnabled
				}).ToArray();
			// The first alternative of each set follows its own switch, and a set with a single
			// good is always allowed. Example: goods [A,B] with first false and secondary true
			// leave A disallowed and B allowed, while a set holding only [A] stays allowed.
			ingredientStates[0].allowed = firstIngredientEnabled || ingredientStates.Length == 1;
			return ingredientStates;
		}

	}

	public class BlightPostProductionState : ProductionState {

		public Good product;
		public List<Good> ingredients;

		public override string ToString() {
			return $"recipe {product}";
		}

	}

}
