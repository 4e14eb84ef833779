/*
 * Value struct grouping a building, a good, a recipe and the isExtra flag.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
	public struct ProductionData
	{
		public Building building;
		public Good baseProduction;
		public RecipeModel recipe;
		public bool isExtra;
	}
}
