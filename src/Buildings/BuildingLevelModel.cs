/*
 * Serializable data for one upgrade level: the goods sets it costs and the perk options, which are
 * chosen by index.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using System;

namespace Rendania.Buildings
{
    [Serializable]
    public class BuildingLevelModel
    {
        public GoodsSet[] requiredGoods;
        public BuildingPerkModel[] options;
    }
}
