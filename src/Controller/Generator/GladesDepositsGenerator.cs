/*
 * Places resource deposits on the map's deposit sockets and scatters extra copies around each one.
 * For each configured level it builds a list in which every deposit repeats as often as its
 * amount, with the chance order shuffled. Sockets of that level take entries round-robin through a
 * per-level cursor. A second pass then adds the socket's random amount of extra deposits of the
 * same model on shuffled nearby fields. A field is skipped when its footprint holds natural
 * resources or ore, or touches the area of any deposit already placed.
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
    public class GladesDepositsGenerator : GladeObjectsGenerator
    {
        private readonly DepositsContainer config;

        /// <summary>
        /// Per level, each deposit appears once per unit of its amount, so more frequent deposits
        /// fill more sockets.
        /// </summary>
        private readonly Dictionary<int, List<ResourceDepositModel>> deposits =
            new Dictionary<int, List<ResourceDepositModel>>();

        /// <summary>
        /// Per-level cursor into deposits; it keeps growing and is wrapped by modulo on use.
        /// </summary>
        private readonly Dictionary<int, int> indexes = new Dictionary<int, int>();


        public GladesDepositsGenerator(MapModel mapModel, GameWorldState worldState, DepositsContainer config, int seed)
            : base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateResourcesDeposits()
        {
            PrepareDeposits();
            Generate();
        }

        private void PrepareDeposits()
        {
            foreach (DepositLevel level in config.levels)
                deposits.Add(level.level, CreateDepositsFor(level.chances.ShuffleToNew(rng)));

            foreach (DepositLevel level in config.levels)
                indexes.Add(level.level, 0);
        }

        private List<ResourceDepositModel> CreateDepositsFor(ResourceDepositChance[] chances)
        {
            // Only the order of chances is shuffled, so copies of one deposit stay together:
            // amounts A=2, B=1 give [A,A,B] or [B,A,A].
            List<ResourceDepositModel> resources =
                new List<ResourceDepositModel>(chances.Sum(c => c.amount));

            foreach (ResourceDepositChance chance in chances)
            foreach (var _ in Enumerable.Range(0, chance.amount))
                resources.Add(chance.deposit);

            return resources;
        }

        private void Generate()
        {
            // All main deposits are placed before any extras, so the extra-placement checks
            // already avoid every socket's main deposit.
            foreach (DepositSocket socket in mapModel.deposits)
                if (HasDeposit(socket))
                    CreateResourceDeposit(socket.Field, GetRandomDepositFor(socket));

            foreach (DepositSocket socket in mapModel.deposits)
            {
                if (!HasDeposit(socket))
                    continue;

                // Reads back the model placed in the first pass by the name stored in its state.
                ResourceDepositModel model =
                    Settings.GetResourceDeposit(worldState.resourcesDeposits[socket.Field].model);

                CreateDepositsAround(
                    socket.AmountRange.Random(rng),
                    model,
                    GetFieldsAround(socket.Field, model.size).Shuffle(rng)
                );
            }
        }

        private ResourceDepositModel GetRandomDepositFor(DepositSocket socket)
        {
            // Round-robin: with 3 entries, the fifth socket of a level (cursor 4) gets 4 % 3 = 1,
            // so entries repeat once sockets outnumber them.
            int randomized = indexes[socket.Level] % deposits[socket.Level].Count;
            indexes[socket.Level]++;
            return deposits[socket.Level][randomized];
        }

        private void CreateResourceDeposit(Vector2Int position, ResourceDepositModel model)
        {
            worldState.resourcesDeposits[position] = CreateResourceDepositState(position, model);
        }

        /// <summary>
        /// Tries the shuffled fields in order and stops once fields run out or the amount is
        /// reached, so fewer extras may appear when space is tight.
        /// </summary>
        private void CreateDepositsAround(int amount, ResourceDepositModel model, List<Vector2Int> fields)
        {
            // -1 because main deposit was already spawned
            for (int i = 0, j = 1; i < fields.Count && j < amount; i++)
            {
                if (!CanSpawnExtraDepositOn(fields[i], model.size))
                    continue;

                // Each new deposit enters resourcesDeposits at once, so later candidates are
                // checked against it.
                worldState.resourcesDeposits[fields[i]] = CreateResourceDepositState(fields[i], model);
                j++;
            }
        }

        /// <summary>
        /// A field is refused if any cell of its size footprint holds a natural resource or ore, or
        /// its rect overlaps an existing deposit's Rect. RectInt.Overlaps ignores shared edges, so
        /// deposits may touch.
        /// </summary>
        private bool CanSpawnExtraDepositOn(Vector2Int field, Vector2Int size)
        {
            for (int x = field.x; x < field.x + size.x; x++)
            {
                for (int y = field.y; y < field.y + size.y; y++)
                {
                    Vector2Int pos = new Vector2Int(x, y);
                    RectInt rect = new RectInt(field.x, field.y, size.x, size.y);

                    if (worldState.naturalResources.ContainsKey(pos))
                        return false;

                    if (worldState.ore.ContainsKey(pos))
                        return false;

                    foreach (ResourceDepositState state in worldState.resourcesDeposits.Values)
                    {
                        if (state.Rect.Overlaps(rect))
                            return false;
                    }
                }
            }

            return true;
        }

        private List<Vector2Int> GetFieldsAround(Vector2Int field, Vector2Int size)
        {
            List<Vector2Int> fields = new List<Vector2Int>();

            // Scans an inclusive square window, e.g. size (2,2) at (10,10) covers x and y 8 to 12:
            // 25 cells, including the main field, which the overlap check then refuses.
            for (int x = field.x - size.x; x <= field.x + size.x; x++)
            {
                for (int y = field.y - size.y; y <= field.y + size.y; y++)
                {
                    if (!InBounds(x, y))
                        continue;

                    fields.Add(new Vector2Int(x, y));
                }
            }

            return fields;
        }

        private ResourceDepositState CreateResourceDepositState(Vector2Int position, ResourceDepositModel model)
        {
            return new ResourceDepositState()
            {
                id = StateService.GetUniqueId(),
                position = position,
                size = model.size,
                maxCharges = model.charges,
                chargesLeft = model.charges,
                model = model.Name,
            };
        }

        /// <summary>
        /// Returning false for an unknown level or an empty list also keeps GetRandomDepositFor
        /// from a modulo by zero.
        /// </summary>
        private bool HasDeposit(DepositSocket socket)
        {
            if (!deposits.ContainsKey(socket.Level))
            {
                Log.Error($"[Gen] Can't find any deposits with {socket.Level} level to fill socket on {socket.Field}!");
                return false;
            }

            if (deposits[socket.Level].Count == 0)
            {
                Log.Error($"[Gen] Deposits list with {socket.Level} level is empty!");
                return false;
            }

            return true;
        }
    }
}
