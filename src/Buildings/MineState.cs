/*
 * Holds the saved state of a mine. Its production slots and worker ids are arrays with one entry
 * per model workplace. Extra-charge flags are stored per building level. Recipes are the
 * building's recipe switches.
 */
using System.Collections.Generic;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [System.Serializable]
    public class MineState : ProductionBuildingState
    {
        public int[] workers;
        public bool[] unlockedExtraCharges;
        public MineProductionState[] production;
        public BuildingGoodsCollection storage;
        public List<RecipeState> recipes;

        /// <summary>
        /// Private parameterless constructor used when loading from JSON; fields are then filled by
        /// the serializer.
        /// </summary>
        [JsonConstructor]
        MineState()
        {
        }

        public MineState(MineModel model, List<RecipeState> initialRecipes, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
            // Slot arrays are sized from the model's workplaces, so production and worker entries
            // share the same index.
            production = new MineProductionState[model.workplaces.Length];
            workers = new int[model.workplaces.Length];
            storage = new BuildingGoodsCollection();
            recipes = initialRecipes;
            // One flag per level, read and set by Mine when spending and granting extra ore
            // charges.
            unlockedExtraCharges = new bool[model.levels.Length];
        }
    }
}
