/*
 * Records one extractor production slot's pending output good.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    public class ExtractorProductionState : ProductionState
    {
        public Good product;

        public override string ToString()
        {
            return $"{product.ToString()}";
        }
    }
}
