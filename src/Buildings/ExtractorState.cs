/*
 * Stores an extractor's saved data. Workers and production arrays have one entry per workplace,
 * and bonusTank is added to the model's base tank capacity.
 */
using System;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [Serializable]
    public class ExtractorState : ProductionBuildingState
    {
        public int bonusTank;
        public int[] workers;
        public ExtractorProductionState[] production;
        public BuildingGoodsCollection storage;
        
        /// <summary>
        /// Used by Json.NET when loading, so the arrays come from the saved data.
        /// </summary>
        [JsonConstructor]
        private ExtractorState() { }

        public ExtractorState(ExtractorModel model, int id, int rotation, Rendania.Model.Good[] requiredGoods) : base(model, id, rotation, requiredGoods)
        {
            production = new ExtractorProductionState[model.workplaces.Length];
            workers = new int[model.workplaces.Length];
        }
    }
}
