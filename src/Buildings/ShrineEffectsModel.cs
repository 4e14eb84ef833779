/*
 * Plain data for one shrine effect group: a label, a starting charge count and the effects applied
 * on use.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    public class ShrineEffectsModel
    {
        public LocaText label;
        public int charges;
        public EffectModel[] effects;
    }
}
