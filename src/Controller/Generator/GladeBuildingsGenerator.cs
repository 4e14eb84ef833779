/*
 * Fills a map model's building sockets with buildings chosen by weight, using the random generator
 * from the base class. For each socket, it first checks that the config has an active building of
 * the socket's level. If one exists, it picks one by weight and stores the resulting glade object
 * in worldState.gladesBuildings, keyed by field. Sockets with no match are logged and left empty.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Generator
{
    public class GladeBuildingsGenerator : GladeObjectsGenerator
    {
        readonly BuildingsContainer config;


        public GladeBuildingsGenerator(MapModel mapModel, GameWorldState worldState, BuildingsContainer config, int seed)
            : base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateGladesBuildings()
        {
            foreach (var s in mapModel.buildings)
                if (HasBuilding(s, config))
                    CreateGladeBuilding(s, GetRandomGladeBuildingFor(s, config));
        }

        /// <summary>
        /// Weighted selection happens only among active buildings whose level equals the socket
        /// level. HasBuilding has already checked that at least one exists.
        /// </summary>
        BuildingModel GetRandomGladeBuildingFor(BuildingSocket socket, BuildingsContainer config)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(
                    config.buildings.Any(r => r.isActive && r.level == socket.Level),
                    $"Can't find any building with level {socket.Level} to fill socket on {socket.Field}");

            IWeightable<BuildingModel>[] containers = Array.FindAll(config.buildings, r => r.isActive && r.level == socket.Level);
            return containers.GetWeightedRandom(rng);
        }

        void CreateGladeBuilding(BuildingSocket socket, BuildingModel model)
        {
            // Writing to an existing field key replaces the earlier glade building.
            worldState.gladesBuildings[socket.Field] = CreateGladeObject(socket.Field, model.Name, socket.Rotation);
        }

        /// <summary>
        /// Returns false after logging an error, so the caller skips the socket instead of failing.
        /// </summary>
        bool HasBuilding(BuildingSocket socket, BuildingsContainer config)
        {
            if (config.buildings.Any(r => r.isActive && r.level == socket.Level))
                return true;

            Log.Error($"[Gen] Can't find any building with level {socket.Level} to fill socket on {socket.Field}");
            return false;
        }
    }
}
