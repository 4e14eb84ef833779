/*
 * Goods collection for a single building, with an unload flag and a hauling limit; int.MinValue
 * marks a limit that hasn't been set yet.
 */
using Newtonsoft.Json;

namespace Rendania.Buildings {
public class BuildingGoodsCollection : LockedGoodsCollection {
    public bool shouldBeUnloaded;
    public int limit = UninitializedLimit;

    public static int UninitializedLimit = int.MinValue;
}
}
