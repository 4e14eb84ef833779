/*
 * Saved per-house data: bonus capacity, locked places, resident ids, housing perk names, the
 * hearth-range flag and blight state.
 */
using System.Collections.Generic;
using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [System.Serializable]
    public class HouseState : UpgradableBuildingState
    {
        #region State

        public int bonusCapacity;

        public int lockedPlaces;

        public List<int> residents = new();

        public List<string> housingPerks = new();

        public bool inHearthRange;

        public BlightState blight;

        #endregion

        /// <summary>
        /// Parameterless constructor for JSON deserialization.
        /// </summary>
        [JsonConstructor]
        HouseState()
        {
        }

        public HouseState(HouseModel model, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods)
        {
            // Blight state is sized by the model's cyst count and tied to this building id.
            blight = CreateBlightState(model.cystsAmount, id);
        }
    }
}
