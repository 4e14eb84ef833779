/*
 * Saved seal state. kits lines up with SealModel.kitsLevels and stays null until Seal creates its
 * orders.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Newtonsoft.Json;

namespace Rendania.Buildings
{
    [Serializable]
    public class SealState : BuildingState
    {
        public SealKitState[] kits;

        [JsonConstructor]
        SealState() { }

        public SealState(SealModel model, int id, int rotation, Good[] requiredGoods) : base(model, id, rotation, requiredGoods) { }
    }

    public class SealKitState
    {
        public OrderState[] orders;
        /// <summary>
        /// -1 means no part has been chosen. Otherwise it is an index into the kit model's parts.
        /// </summary>
        public int completedIndex = -1;
    }
}
