/*
 * Production record for one slot, adding the good it will yield.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    public class RainCatcherProductionState : ProductionState
    {
        public Good product;

        public override string ToString()
        {
            return $"recipe {product}";
        }
    }
}
