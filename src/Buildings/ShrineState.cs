/*
 * Saved shrine state with one charge counter per model effect group, in the same order.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Rendania.Model;

namespace Rendania.Buildings
{
    [Serializable]
    public class ShrineState : BuildingState
    {
        public ShrineEffectsState[] effects;

        /// <summary>
        /// Parameterless constructor for Newtonsoft JSON deserialization, where effects come from
        /// the saved data.
        /// </summary>
        [JsonConstructor]
        private ShrineState() { }

        public ShrineState(ShrineModel model, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods)
        {
            // Each counter starts at its group's charges, so effects[i] matches model.effects[i].
            this.effects = model.effects
                .Select(e => new ShrineEffectsState
                {
                    chargesLeft = e.charges
                }).ToArray();
        }
    }
}
