/*
 * Stores a farm's saved data: one worker entry per workplace, its recipe states and its storage
 * contents.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [Serializable]
    public class FarmState : ProductionBuildingState
    {
        public int[] workers;
        public List<RecipeState> recipes;
        public BuildingGoodsCollection storage;
        
        [JsonConstructor]
        private FarmState() { }

        /// <summary>
        /// The passed recipe list is stored as is, not copied, and storage starts empty.
        /// </summary>
        public FarmState(FarmModel model, List<RecipeState> initialRecipes, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods)
        {
            workers = new int[model.workplaces.Length];
            storage = new BuildingGoodsCollection();
            recipes = initialRecipes;
        }
    }
}
