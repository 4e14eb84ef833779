/*
 * Saved institution data: worker slots, blight, stored goods and one recipe state per model
 * recipe, all sized from the model at creation. The private constructor serves JSON loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [Serializable]
    public class InstitutionState : ProductionBuildingState
    {
        #region State

        public int[] workers;

        public BlightState blight;

        public BuildingGoodsCollection storage;

        public List<InstitutionRecipeState> recipes;

        #endregion
        
        [JsonConstructor]
        InstitutionState()
        {
        }

        public InstitutionState(InstitutionModel model, int id, int rotation, Good[] requiredGoods) : base(model, id,
            rotation, requiredGoods)
        {
            // Slots start at 0, which Institution treats as empty.
            workers = new int[model.workplaces.Length];
            storage = new BuildingGoodsCollection();
            // Kept in model order, since Institution pairs state and model recipes by index.
            recipes = model.recipes.Select(m => new InstitutionRecipeState(m)).ToList();
            blight = CreateBlightState(model.cystsAmount, id);
        }
    }
}
