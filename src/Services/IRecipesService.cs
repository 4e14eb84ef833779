/*
 * Declares recipe management by building name: adding, removing and listing recipe names, building
 * initial recipe states, and checking whether a building produces a good.
 */
using System.Collections.Generic;
using Rendania.Model.State;
using Rendania.Buildings;


namespace Rendania.Services {
	public interface IRecipesService : IGameService {
		void RemoveRecipe( string building, string recipe );
		void AddRecipe( string    building, string recipe );
		List<string> GetRecipesFor( string        building );

		List<RecipeState> CreateInitialRecipes( string               building );
		List<WorkshopRecipeState> CreateIntialWorkshopRecipes( WorkshopModel workshop );
		List<BlightPostRecipeState> CreateIntialBlightPostRecipes( BlightPostModel post );

		/// <summary>
		/// These single-state factories take a model name string, while the list factories above
		/// take the building's model or name.
		/// </summary>
		WorkshopRecipeState CreateWorkshopRecipeState( string model );
		BlightPostRecipeState CreateBlightPostRecipeState( string model );
		bool IsBuildingProducing( string building, string good );
	}
}
