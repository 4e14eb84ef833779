/*
 * Saved state for the trading post, adding nothing to BuildingState; the private constructor
 * serves JSON deserialization, and the public one passes its values to the base.
 */
using System;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings {
[Serializable]
public class TradingPostState : BuildingState {
      [JsonConstructor]
      TradingPostState() { }

      public TradingPostState(
          TradingPostModel model,
          int id,
          int rotation,
          Good[] requiredGoods)
          : base(model, id, rotation, requiredGoods) { }
}
}
