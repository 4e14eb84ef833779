/*
 * Saved road state that adds nothing to BuildingState. The private JsonConstructor lets
 * Newtonsoft.Json create instances when loading.
 */
using System;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [Serializable]
    public class RoadState : BuildingState
    {
        [JsonConstructor]
        RoadState() { }

        public RoadState(RoadModel model, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods) { }
    }
}
