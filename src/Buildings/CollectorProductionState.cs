/*
 * Production record for one collector worker, adding the good that the run will yield.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    public class CollectorProductionState : ProductionState
    {
        public Good product;

        public override string ToString()
        {
            return $"recipe {product}";
        }
    }
}
