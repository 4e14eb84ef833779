/*
 * Drag-to-build request that lays farm fields on the tiles the planner returns. On start, it tints
 * every map field that is grass and has an empty construction grid, and clears marks on all other
 * fields. When GroupRequest delivers the dragged positions, each position whose map field is empty
 * gets a new field instance with a fresh state and its construction cost. The placement sound
 * plays once if at least one position qualified. The tint is removed only through OnCancel, which
 * GroupRequest calls from Dispose, not when construction finishes.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Rendania.View;

namespace Rendania.Controller.Generator
{
    public class FieldRequest : GroupRequest, IBuildingRequest
    {
        private readonly FarmfieldModel model;

        public override BuildingModel Model => model;

        /// <summary>
        /// RGBA in the 0 to 1 range: mostly green with alpha 0.9.
        /// </summary>
        private readonly Color highlightColor = new Color(0.33f, 0.8f, 0.06f, 0.9f);

        public FieldRequest(FarmfieldModel model, IConstructionPlanner planner, Action onFinished) : base(planner, onFinished)
        {
            this.model = model;
        }

        protected override void OnStart()
        {
            HighlightGrass();
        }

        protected override void Spawn(List<Vector2Int> positions)
        {
            // Counted before any field is placed, so the count reflects the map as it was when the
            // drag ended. For example, with 3 positions of which 2 are empty, the count is 2 and
            // the sound plays once.
            var spawned = positions.Count(CanSpawn);

            foreach (var position in positions)
            {
                Spawn(position);
            }

            if (spawned > 0)
            {
                SoundsManager.PlaySoundEffect(Sounds.BuildingPlaced);
            }
        }

        private bool CanSpawn(Vector2Int position)
        {
            return MapService.IsFieldEmpty(position);
        }

        private void Spawn(Vector2Int position)
        {
            // Checked again for each tile, so occupied positions in the list are skipped without
            // placing anything.
            if (!MapService.IsFieldEmpty(position)) { return; }

            var field = Instantiate(model.prefab);
            // Each field gets a new unique id from StateService and the cost ConstructionService
            // reports for this model.
            field.SetUp(model, new FarmfieldState(model, StateService.GetUniqueId(), 0, ConstructionService.GetConstructionCostFor(model)));
            field.Place(position.ToWorld());
        }

        /// <summary>
        /// Reached from GroupRequest.Dispose, so highlighted tiles stay marked until the request is
        /// disposed.
        /// </summary>
        protected override void OnCancel()
        {
            UnHighlightGrass();
        }

        private void HighlightGrass()
        {
            foreach (var field in MapService.Fields.objects)
            {
                if (IsFreeGrass(field))
                {
                    field.Mark(highlightColor);
                }
                else
                {
                    // Unmarking non-qualifying fields clears any mark left on them by earlier use.
                    field.UnMark();
                }
            }
        }

        private void UnHighlightGrass()
        {
            foreach (var field in MapService.Fields.objects)
            {
                field.UnMark();
            }
        }

        private bool IsFreeGrass(Field field)
        {
            // The highlight requires grass type plus an empty construction grid, while the spawn
            // path checks only MapService.IsFieldEmpty.
            return field.Type == FieldType.Grass && ConstructionService.IsGridEmpty(field.X, field.Y);
        }
    }
}
