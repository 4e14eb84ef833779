/*
 * Production in one mine worker slot, recording the ore good being mined.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    public class MineProductionState : ProductionState
    {
        public Good product;

        public override string ToString() => $"Recipe {product}";
    }
}
