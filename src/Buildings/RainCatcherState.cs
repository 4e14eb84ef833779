/*
 * Serializable data for the building. The public constructor sizes the worker and production slots
 * from the model's workplaces and creates one recipe state per model recipe.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [System.Serializable]
    public class RainCatcherState : ProductionBuildingState
    {
        public int[] workers;
        public BlightState blight;
        public RainCatcherProductionState[] production;
        public List<RecipeState> recipes;
        
        /// <summary>
        /// Used by JSON deserialization, where the fields come from saved data instead.
        /// </summary>
        [JsonConstructor]
        private RainCatcherState() { }

        public RainCatcherState(RainCatcherModel model, int id, int rotation, Model.Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
            production = new RainCatcherProductionState[model.workplaces.Length];
            // Workers start as zeros, which the building treats as empty slots.
            workers = new int[model.workplaces.Length];
            recipes = model.recipes.Select(r => new RecipeState(r.Name)).ToList();
        }
    }
}
