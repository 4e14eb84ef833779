/*
 * Saved state of a storage building. The public constructor builds blight state for the model's
 * cyst count and a worker array with one slot per workplace; a slot holding 0 counts as empty when
 * the storage clears its workers. The private constructor serves JSON deserialization.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings {
[Serializable]
public class StorageState : ProductionBuildingState {
    public int extraRange;
    public int[] workers;
    public BlightState blight;

    public LockedGoodsCollection goods     = new LockedGoodsCollection();
    public HashSet<int>          foodLocks = new HashSet<int>();

    [JsonConstructor]
    StorageState() { }

    public StorageState(
        StorageModel model,
        int id,
        int rotation,
        Good[] requiredGoods)
        : base(model, id, rotation, requiredGoods) {
      blight  = CreateBlightState(model.cystsAmount, id);
      workers = new int[model.workplaces.Length];
    }
}
}
