/*
 * Altar save state that adds nothing to BuildingState. The private parameterless constructor lets
 * Json.NET create it when loading.
 */
using System;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [Serializable]
    public class AltarState : BuildingState
    {
        [JsonConstructor]
        AltarState() { }

        public AltarState(AltarModel model, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods) { }
    }
}
