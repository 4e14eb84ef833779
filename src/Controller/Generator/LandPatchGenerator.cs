/*
 * Places land patches into the world and turns their grass cells into grass fields. Each tier of
 * the config first samples how many patches it yields; EffectsService.GetGrassAmount adjusts that
 * number, and a queue of that many patch models is built, keyed by the tier size. Sockets are then
 * visited in shuffled order, and each takes the next model from the queue matching its size until
 * the queue runs out. Later sockets of that size are skipped with a warning.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.LandPatches;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class LandPatchGenerator : Serviceable
    {
        private readonly MapModel mapModel;
        private readonly GameWorldState worldState;
        private readonly LandPatchesContainer config;

        private readonly System.Random rng;
        /// <summary>
        /// One queue of models per patch size; sockets take from it in socket order, so its length
        /// caps how many sockets of that size get a patch.
        /// </summary>
        private readonly Dictionary<Vector2Int, Queue<LandPatchModel>> patchesToGenerate = new();


        public LandPatchGenerator(MapModel mapModel, GameWorldState worldState, LandPatchesContainer config, int seed)
        {
            this.mapModel = mapModel;
            this.worldState = worldState;
            this.config = config;
            rng = new System.Random(seed);
        }

        public void GenerateLandPatches()
        {
            CalculatePatchesToGenerate();

            foreach (LandPatchSocket socket in RandomizeLandPatches())
            {
                if (CanFill(socket))
                    CreateLandPatch(socket.Field, GetRandomLandPatchFor(socket));
            }
        }

        private void CalculatePatchesToGenerate()
        {
            foreach (LandPatchTier tier in config.patchTiers)
                AddModels(tier, EffectsService.GetGrassAmount(tier.amount.Random(rng)));
        }

        private void AddModels(LandPatchTier tier, int amount)
        {
            LandPatchModel[] patches = tier.patches.ShuffleToNew(rng);
            // Dictionary.Add throws on a repeated key, so each tier must have its own size.
            patchesToGenerate.Add(tier.size, new());
            // Cycles through the shuffled patches: with P and Q and an amount of 3, the queue is
            // P, Q, P.
            for (int i = 0; i < amount; i++) patchesToGenerate[tier.size].Enqueue(patches[i % patches.Length]);
        }

        private LandPatchModel GetRandomLandPatchFor(LandPatchSocket socket) =>
            patchesToGenerate[socket.size].Dequeue();

        private void CreateLandPatch(Vector2Int field, LandPatchModel model)
        {
            worldState.landPatches[field] = CreateGladeObject(field, model.Name);
            ChangeFieldsTypes(field, model);
        }

        private void ChangeFieldsTypes(Vector2Int field, LandPatchModel model)
        {
            // Field data is read relative to the patch's corner field, from (0, 0) to size minus
            // one on each axis.
            FieldType[,] data = model.GetFieldsData();
            int fieldX = field.x;
            for (int i = 0; i < model.size.x; i++, fieldX++)
            {
                int fieldY = field.y;
                for (int j = 0; j < model.size.y; j++, fieldY++)
                {
                    // Patch cells off the map are skipped, so a patch at an edge still converts
                    // its cells that are on the map.
                    if (!InBounds(fieldX, fieldY)) continue;
                    // Only grass cells change the world; other cells leave the existing field type
                    // as it is.
                    if (data[i, j] != FieldType.Grass) continue;
                    worldState.fields.Get(fieldX, fieldY).type = FieldType.Grass;
                }
            }
        }

        private bool CanFill(LandPatchSocket socket)
        {
            // Checked before dequeuing, since Dequeue on a missing size or an empty queue would
            // throw.
            if (!patchesToGenerate.ContainsKey(socket.size))
            {
                Log.Warning(
                    $"[Gen] Can't find any land patch with size {socket.size} to fill socket on {socket.Field}");
                return false;
            }

            if (patchesToGenerate[socket.size].Count == 0)
            {
                Log.Warning($"[Gen] Skipping patch socket {socket.Field} as there are not enough patches to fill it");
                return false;
            }

            return true;
        }

        private GladeObjectState CreateGladeObject(Vector2Int field, string name) =>
            new GladeObjectState { name = name, field = field };

        private bool InBounds(int x, int y) =>
            x >= 0 && y >= 0 && x < mapModel.Map.GetLength(0) && y < mapModel.Map.GetLength(1);

        /// <summary>
        /// The shuffle decides which sockets get the patches when a size has more sockets than
        /// queued models.
        /// </summary>
        private List<LandPatchSocket> RandomizeLandPatches() =>
            mapModel.landPatches.ShuffleToNew(rng);
    }
}
