/*
 * Serializable save state of a collector: worker ids, one production slot per workplace, the
 * recipe on/off list and the stored goods.
 */
using Rendania.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Rendania.Buildings
{
    [Serializable]
    public class CollectorState : ProductionBuildingState
    {
        public int[] workers;
        public CollectorProductionState[] production;
        public List<RecipeState> recipes;
        
        public BuildingGoodsCollection productionStorage;


        /// <summary>
        /// Parameterless constructor used only by the JSON deserializer.
        /// </summary>
        [JsonConstructor]
        private CollectorState() { }

        public CollectorState(CollectorModel model, List<RecipeState> initialRecipes, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
            // Both arrays are sized from the model's workplace count, giving one worker id and one
            // production slot per workplace; empty entries start as 0 and null.
            production = new CollectorProductionState[model.workplaces.Length];
            workers = new int[model.workplaces.Length];
            recipes = initialRecipes;

            productionStorage = new BuildingGoodsCollection();
        }
    }
}
