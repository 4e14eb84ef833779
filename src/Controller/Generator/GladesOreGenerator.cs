/*
 * Fills ore sockets on the map model with ore and scatters extra ore of the same kind around each
 * one. For every configured level, PrepareOre shuffles the chances and builds a round-robin list,
 * and sockets of that level take entries from it in turn. Generate runs two passes: the first
 * places the ore of every socket, and the second adds extras on nearby free fields. The extras
 * come after all sockets are filled, so they never claim a socket field.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class GladesOreGenerator : GladeObjectsGenerator
    {
        private readonly OreContainer config;

        /// <summary>
        /// Round-robin ore list per level, built once by PrepareOre.
        /// </summary>
        private readonly Dictionary<int, List<OreModel>> ore = new();
        /// <summary>
        /// Next read position per level in ore; GetRandomOreFor advances it.
        /// </summary>
        private readonly Dictionary<int, int> indexes = new();

        public GladesOreGenerator(MapModel mapModel, GameWorldState worldState, OreContainer config, int seed)
            : base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateOre()
        {
            PrepareOre();
            Generate();
        }

        private void PrepareOre()
        {
            // Dictionary.Add throws if two configured levels share a number, so each level must be
            // unique.
            foreach (OreLevel level in config.levels)
                ore.Add(level.level, CreateOreFor(level.chances.ShuffleToNew(rng)));
            foreach (OreLevel level in config.levels)
                indexes.Add(level.level, 0);
        }

        /// <summary>
        /// Builds a round-robin list with amountSum entries, cycling through the chances that still
        /// have some of their amount left. For amounts 1 and 2 over ore A and B, the list is A, B, B.
        /// </summary>
        private List<OreModel> CreateOreFor(OreChance[] chances)
        {
            int amountSum = chances.Sum(c => c.amount);

            List<OreModel> ore = new List<OreModel>(amountSum);

            int[] left = chances.Select(c => c.amount).ToArray();
            // The loop ends once every amount is used up; chances with amount 0 or less are always
            // skipped.
            for (int i = 0; ore.Count < amountSum; i++)
            {
                int k = i % chances.Length;
                if (left[k] <= 0) continue;
                ore.Add(chances[k].ore);
                left[k]--;
            }

            return ore;
        }

        private void Generate()
        {
            foreach (OreSocket socket in mapModel.ore)
            {
                if (HasSocket(socket))
                    CreateOre(socket.Field, GetRandomOreFor(socket));
            }

            foreach (OreSocket socket in mapModel.ore)
            {
                if (HasSocket(socket))
                {
                    // The first pass used the same HasSocket check, so this socket's field already
                    // holds its base ore and its model is reused for the extras.
                    OreModel baseModel = Settings.GetOre(worldState.ore[socket.Field].model);
                    CreateOreAround(socket.AmountRange.Random(rng), baseModel,
                        GetFieldsAround(socket.Field, Vector2Int.one).Shuffle(rng));
                }
            }
        }

        private OreModel GetRandomOreFor(OreSocket socket)
        {
            // Reads the level's list in order and wraps: with A, B, B, four sockets get A, B, B,
            // A.
            int index = indexes[socket.Level]++ % ore[socket.Level].Count;
            return ore[socket.Level][index];
        }

        private void CreateOre(Vector2Int position, OreModel model)
        {
            worldState.ore[position] = CreateOreState(position, model);
        }

        private void CreateOreAround(int amount, OreModel model, List<Vector2Int> fields)
        {
            // The counter starts at 1 because the socket's own ore counts toward amount, so an
            // amount of 3 adds at most 2 extras, and an amount of 1 or less adds none.
            for (int i = 0, couter = 1; i < fields.Count && couter < amount; i++)
            {
                if (!CanSpawnExtraOreOn(fields[i])) continue;
                worldState.ore[fields[i]] = CreateOreState(fields[i], model);
                couter++;
            }
        }

        private bool CanSpawnExtraOreOn(Vector2Int field) => !worldState.ore.ContainsKey(field);

        /// <summary>
        /// Covers the square of half-size size around the field, center included, and clips it to
        /// the map; with size (1, 1) that is up to 9 fields.
        /// </summary>
        private List<Vector2Int> GetFieldsAround(Vector2Int field, Vector2Int size)
        {
            List<Vector2Int> fields = new List<Vector2Int>();
            for (int x = field.x - size.x; x <= field.x + size.x; x++)
            {
                for (int y = field.y - size.y; y <= field.y + size.y; y++)
                {
                    if (!InBounds(x, y)) continue;
                    fields.Add(new Vector2Int(x, y));
                }
            }

            return fields;
        }

        private OreState CreateOreState(Vector2Int position, OreModel model) => new OreState(position, model);

        private bool HasSocket(OreSocket socket)
        {
            // Sockets of unconfigured levels and levels with an empty list are skipped with a
            // warning; GetRandomOreFor would fail on either.
            if (!ore.ContainsKey(socket.Level))
            {
                Log.Warning($"[Gen] Can't find any ore with {socket.Level} level to fill socket on {socket.Field}!");
                return false;
            }

            if (ore[socket.Level].Count == 0)
            {
                Log.Warning($"[Gen] Ore list with {socket.Level} level is empty!");
                return false;
            }

            return true;
        }
    }
}
