/*
 * Saved hydrant data with no fields beyond the base building state; the private constructor is for
 * JSON deserialization.
 */
using Rendania.Buildings.Upgrades;
using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [System.Serializable]
    public class HydrantState : BuildingState
    {
        [JsonConstructor]
        HydrantState()
        {
        }

        public HydrantState(HydrantModel model, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods)
        {
        }
    }
}
