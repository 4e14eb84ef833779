/*
 * Serializable lists of world events that are under way. Each entry names its model by string,
 * plus the position, timing or target needed to resume it after loading.
 */
using System.Collections.Generic;
using Rendania.MapObjects;
using UnityEngine;

namespace Rendania.Model.State
{
    public class EventsState
    {
        public List<ExplosionState> explosions = new List<ExplosionState>();
        public List<DeathMissileState> deathMissiles = new List<DeathMissileState>();
        public List<FloodState> floods = new List<FloodState>();
        public List<BuildingDestructionState> buildingDestructions = new List<BuildingDestructionState>();
    }

    public class ExplosionState
    {
        public string model;
        public Vector3 origin;
        public float currentRadius;
    }

    public class DeathMissileState
    {
        public string model;
        /// <summary>
        /// The villager is referenced by an int id rather than by an object.
        /// </summary>
        public int villagerId;
        public Vector3 origin;
        public Pose pose;
    }

    public class FloodState
    {
        public string model;
        public float startTime;
    }

    public class BuildingDestructionState
    {
        public string model;
        /// <summary>
        /// The building is referenced by an int id rather than by an object.
        /// </summary>
        public int building;
    }
}
