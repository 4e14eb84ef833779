/*
 * Save data for a gatherer hut: worker and production slots, stored goods and per-recipe states.
 */
using Rendania.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Rendania.Buildings
{
    [Serializable]
    public class GathererHutState : ProductionBuildingState
    {
        public int[] workers;
        public GathererHutProductionState[] production;
        public BuildingGoodsCollection storage;
        public List<RecipeState> recipes;

        [JsonConstructor]
        private GathererHutState()
        {
        }

        public GathererHutState(GathererHutModel model, List<RecipeState> initialRecipes, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
            // Both arrays have one slot per workplace, and a worker id of 0 or a null production
            // marks an empty slot.
            production = new GathererHutProductionState[model.workplaces.Length];
            workers = new int[model.workplaces.Length];
            storage = new BuildingGoodsCollection();
            recipes = initialRecipes;
        }
    }

    public class GathererHutProductionState : ProductionState
    {
        public Good refGood;
        public Good mainProduct;
        public string depositModel;

        /// <summary>
        /// Records the start time and raw duration through the base, plus the deposit and main
        /// product chosen at start.
        /// </summary>
        public void SetAsStarted(float startTime, float rawDuration, string depositModel, Good mainProduct)
        {
            SetAsStarted(startTime, rawDuration);
            this.depositModel = depositModel;
            this.mainProduct = mainProduct;
        }

        public override string ToString() => $"Recipe {refGood}";
    }
}
