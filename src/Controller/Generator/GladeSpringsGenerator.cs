/*
 * Fills each spring socket collected on the map model with a spring drawn by weight from the
 * config entries of the socket's level, and stores the result in worldState.springs keyed by the
 * socket field. HasSpring filters out sockets with no matching level before any draw, so
 * GetRandomGladeSpringFor never gets an empty candidate set from this caller. The whole pass is
 * skipped unless MetaPerksService.IsRainpunkEnabled() returns true.
 */
using System;
using System.Linq;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;

namespace Rendania.Controller.Generator
{
    public class GladeSpringsGenerator : GladeObjectsGenerator
    {
        private readonly SpringsContainer config;

        public GladeSpringsGenerator(MapModel mapModel, GameWorldState worldState, SpringsContainer config, int seed) :
            base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateSprings()
        {
            if (!MetaPerksService.IsRainpunkEnabled()) return;
            // The logged count is the number of sockets, not the number of springs created;
            // sockets rejected by HasSpring or a null draw are still counted.
            Log.Info($"[Gen] Generate {mapModel.springs.Count} springs");
            foreach (SpringSocket socket in mapModel.springs)
            {
                // HasSpring and CanBeDrawn apply the same level test, so a socket that passes here
                // always has at least one candidate in the weighted draw.
                if (HasSpring(socket, config)) CreateSpringState(socket, GetRandomGladeSpringFor(socket, config));
            }
        }

        private SpringModel GetRandomGladeSpringFor(SpringSocket socket, SpringsContainer config)
        {
            Predicate<SpringChance> predicate = r => CanBeDrawn(r, socket);
            // Only entries whose level equals the socket level take part, and their weights decide
            // the pick using this generator's seeded rng.
            IWeightable<SpringModel>[] springs = Array.FindAll(config.springs, predicate);
            return springs.GetWeightedRandom(rng);
        }

        private bool CanBeDrawn(SpringChance rc, SpringSocket socket)
        {
            if (rc.level != socket.Level) return false;
            return true;
        }

        private void CreateSpringState(SpringSocket socket, SpringModel model)
        {
            // A null model means no spring could be chosen; the socket is then left empty instead
            // of getting a spring state.
            if (model == null)
            {
                Log.Error(
                    $"Can't find any spring matching socket: {socket.Level} to fill socket on {socket.Field}. Spring will be skipped");
                return;
            }

            // Keyed by field, so two sockets on the same field leave only the spring written last.
            worldState.springs[socket.Field] = CreateResourceDepositState(socket.Field, model);
        }

        private bool HasSpring(SpringSocket socket, SpringsContainer config)
        {
            // A missing level is reported as an error but only skips this socket; generation goes
            // on.
            if (config.springs.Any(r => r.level == socket.Level)) return true;
            Log.Error($"[Gen] Can't find any spring with level {socket.Level} to fill socket on {socket.Field}");
            return false;
        }

        private SpringState CreateResourceDepositState(
            UnityEngine.Vector2Int position,
            SpringModel model
        ) =>
            new() {
                id = StateService.GetUniqueId(),
                position = position,
                size = model.size,
                model = model.Name,
            };

    }
}
