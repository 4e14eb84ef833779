/*
 * Fills the map's relic sockets with relic states in the world state. GenerateGladesRelics copies
 * the socket list, then sorts each active, fitting relic chance into a per-level pool: unique
 * relics, kept only if they pass their chance roll and then shuffled, or regular relics, kept
 * whole for a weighted draw. Sockets are filled from the unique pools first, with each unique
 * relic and its socket removed once used. The sockets left over get a weighted random regular
 * relic of their level. Every result is written to worldState.gladesRelics under the socket's
 * field.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class GladeRelicsGenerator : GladeObjectsGenerator
    {
        private readonly RelicsContainer config;
        /// <summary>
        /// Per-level unique relics, consumed from the front so each is placed at most once.
        /// </summary>
        private Dictionary<int, List<RelicModel>> uniqueRelics = new Dictionary<int, List<RelicModel>>();
        /// <summary>
        /// Stores whole RelicChance entries so the regular draw can weight by them.
        /// </summary>
        private Dictionary<int, List<RelicChance>> regularRelics = new Dictionary<int, List<RelicChance>>();
        private List<RelicSocket> sockets = new List<RelicSocket>();


        public GladeRelicsGenerator(MapModel mapModel, GameWorldState worldState, RelicsContainer config, int seed) :
            base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateGladesRelics()
        {
            PrepareSockets();
            PrepareMaps();
            Generate();
        }

        private void PrepareSockets()
        {
            // Works on a copy so removing filled sockets leaves mapModel.relics untouched.
            sockets = new List<RelicSocket>(mapModel.relics);
        }

        private void PrepareMaps()
        {
            foreach (RelicChance relicChance in config.relics)
            {
                if (!CanBeDrawn(relicChance))
                    continue;

                // A unique relic survives only when the roll is below its chance, e.g. chance 0.3
                // keeps it for rolls 0.0 to 0.2999. Regular relics skip this roll and are weighted
                // at draw time instead.
                if (relicChance.forceUniqueness && rng.NextDouble() >= relicChance.chance)
                    continue;

                if (relicChance.forceUniqueness)
                    uniqueRelics.AddSafe(relicChance.level, relicChance.relic);
                else
                    regularRelics.AddSafe(relicChance.level, relicChance);
            }

            // Shuffling lets the unique pass simply take index 0 yet still get a random relic per
            // level.
            foreach (List<RelicModel> relics in uniqueRelics.Values)
                relics.Shuffle(rng);
        }

        private void Generate()
        {
            // Unique first, because the regular pass fills only the sockets the unique pass did
            // not remove.
            GenerateUniqueRelics();
            GenerateRegularRelics();
        }

        private void GenerateUniqueRelics()
        {
            // Walks backwards so RemoveAt(i) does not shift sockets not yet visited.
            for (int i = sockets.Count - 1; i >= 0; i--)
            {
                RelicSocket socket = sockets[i];
                if (!HasUniqueRelicFor(socket.Level))
                    continue;

                CreateGladeRelic(socket, uniqueRelics[socket.Level][0]);

                uniqueRelics[socket.Level].RemoveAt(0);
                // Removing the socket keeps the regular pass from overwriting this unique relic.
                sockets.RemoveAt(i);
            }
        }

        private void GenerateRegularRelics()
        {
            foreach (RelicSocket socket in sockets)
            {
                // A level with no regular pool leaves its socket empty, with only a warning.
                if (!HasRegularRelicFor(socket.Level))
                {
                    Log.Warning(
                        $"Can't find any relic matching socket: {socket.Level} to fill socket on {socket.Field}. Relic will be skipped");
                    continue;
                }

                RelicModel relic = regularRelics[socket.Level].GetWeightedRandom<RelicModel, RelicChance>(rng);
                CreateGladeRelic(socket, relic);
            }
        }

        private bool CanBeDrawn(RelicChance rc)
        {
            if (!rc.isActive)
                return false;

            if (!FitnessService.Fits(rc.relic))
                return false;

            return true;
        }

        private void CreateGladeRelic(RelicSocket socket, RelicModel model)
        {
            // Indexer assignment replaces any relic already stored on the same field.
            worldState.gladesRelics[socket.Field] = CreateRelicState(socket, model.Name);
        }

        private bool HasRegularRelicFor(int level)
        {
            return regularRelics.ContainsKey(level) && regularRelics[level].Count > 0;
        }

        private bool HasUniqueRelicFor(int level)
        {
            return uniqueRelics.ContainsKey(level) && uniqueRelics[level].Count > 0;
        }

        protected GladeRelicState CreateRelicState(RelicSocket socket, string name)
        {
            return new GladeRelicState()
            {
                name = name,
                field = socket.Field,
                rotation = socket.Rotation,
            };
        }
    }
}
