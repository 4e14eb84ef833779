/*
 * Save state of a decoration that adds nothing to the upgradable building state; the private
 * constructor is for the JSON deserializer.
 */
using Newtonsoft.Json;
using System;

namespace Rendania.Buildings
{
    [Serializable]
    public class DecorationState : UpgradableBuildingState
    {
        [JsonConstructor]
        private DecorationState() { }

        public DecorationState(DecorationModel model, int id, int rotation, Model.Good[] requiredGoods) : base(model, id, rotation, requiredGoods) { }
    }
}
