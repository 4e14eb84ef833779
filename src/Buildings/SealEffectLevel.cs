/*
 * Holds the effects for one seal level; SealModel keeps an array of these.
 */
using Rendania.Model;

namespace Rendania.Buildings
{
    public class SealEffectLevel
    {
        public EffectModel[] effects;
    }
}
