/*
 * Holds a glade template: a grid of resource cells, each with a level and a core flag, plus lists
 * of sockets for deposits, springs, ore, rewards, buildings, relics and land patches. Width and
 * Height come from the resources array dimensions, not from the size field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class GladeModel
    {
        public int Width => resources.GetLength(0);
        public int Height => resources.GetLength(1);

        public Vector2Int size;
        public GladeResource[,] resources;
        public bool isOrigin;
        public bool hasSeal;
        public OriginSocket origin;
        public HearthSocket hearth;
        public StorageSocket storage;
        public List<DepositSocket> deposits = new List<DepositSocket>();
        public List<SpringSocket> springs = new List<SpringSocket>();
        public List<OreSocket> ore = new List<OreSocket>();
        public List<RewardSocket> rewards = new List<RewardSocket>();
        public List<BuildingSocket> buildings = new List<BuildingSocket>();
        public List<RelicSocket> relics = new List<RelicSocket>();
        public List<LandPatchSocket> landPatches = new List<LandPatchSocket>();
        public bool requireGrass;
    }

    [System.Serializable]
    public class GladeResource
    {
        public int level;
        public bool core;


        /// <summary>
        /// Only a negative level marks an empty cell, so level 0 still counts as a resource.
        /// </summary>
        public bool IsNone() => level < 0;
    }
}
