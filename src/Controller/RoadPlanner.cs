/*
 * Previews a road from the point where placement started to the current pointer, as a chain of
 * tile markers. SetUp records the start and subscribes a per-frame UpdatePlan, which asks the
 * Seeker for a path. Only one path request runs at a time. OnPathReady lays a pooled TilePlan on
 * each path node and hides the rest. GetPositions turns the last result into grid cells, and
 * Cancel hides the preview and stops the updates.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class RoadPlanner : GameMB, IConstructionPlanner
    {
        [SerializeField]
        private TilePlan planPrefab;

        [SerializeField]
        private Transform roadsParent;

        [SerializeField]
        private Seeker seeker;

        /// <summary>
        /// Marker pool that only grows. Index i shows node i of the latest path, and the entries
        /// beyond the path length are hidden.
        /// </summary>
        private List<TilePlan> plans = new List<TilePlan>();

        private Vector3 initialPos;

        private Vector3 endPos;

        /// <summary>
        /// True while a Seeker request is pending. It blocks new requests until OnPathReady or
        /// Cancel clears it.
        /// </summary>
        private bool calculating;

        private IDisposable routine;

        private Path lastPath;

        public void SetUp()
        {
            SetUpInitialPos();
            SetUpRoutine();
            UpdatePlan();
        }

        private void SetUpRoutine()
        {
            // Calling SetUp again keeps the existing subscription, so updates never run twice per
            // frame.
            if (routine != null)
            {
                return;
            }

            routine = RXService.EveryUpdate().Subscribe(_ => UpdatePlan());
        }

        public void Cancel()
        {
            HideAll();

            routine?.Dispose();
            routine = null;
            calculating = false;
        }

        private void SetUpInitialPos()
        {
            initialPos = GameInputService.PointerPosition.Value;
        }

        private void UpdatePlan()
        {
            if (calculating)
            {
                return;
            }

            calculating = true;
            // endPos is stored so that GetPositions and WasClickedOnUnavailableLocation compare
            // against the same end point the path was requested for.
            endPos = GameInputService.PointerPosition.Value;
            seeker.StartPath(initialPos, GameInputService.PointerPosition.Value, OnPathReady);
        }

        private void OnPathReady(Path p)
        {
            // A null routine means Cancel ran while the path was computing, so the late result is
            // ignored and leaves the hidden markers hidden.
            if (routine == null)
            {
                return;
            }

            if (WasClickedOnUnavailableLocation(p))
            {
                // Clearing the path makes the loops below hide every marker, so no road is
                // previewed on that occupied cell.
                p.path.Clear();
            }

            for (int i = 0; i < p.path.Count; i++)
            {
                UpdatePlan(i, p.path[i]);
            }

            for (int i = p.path.Count; i < plans.Count; i++)
            {
                plans[i].Hide();
            }

            lastPath = p;
            calculating = false;
        }

        private void UpdatePlan(int index, GraphNode graphNode)
        {
            GetPlan(index).SetUp(graphNode);
        }

        private TilePlan GetPlan(int index)
        {
            if (index >= plans.Count)
            {
                plans.Add(Instantiate(planPrefab, roadsParent));
            }

            return plans[index];
        }

        private void HideAll()
        {
            foreach (var plan in plans)
            {
                plan.Hide();
            }
        }

        public List<Vector2Int> GetPositions()
        {
            // A click without a drag returns just the start cell, even if no path has arrived yet.
            if (initialPos.ToGrid() == endPos.ToGrid())
            {
                return GetOneClickPos();
            }
            else if (lastPath == null || lastPath.path == null)
            {
                return new List<Vector2Int>();
            }
            else
            {
                return lastPath.path.ConvertAll(ToField);
            }
        }

        private List<Vector2Int> GetOneClickPos()
        {
            return new List<Vector2Int> { initialPos.ToGrid() };
        }

        private Vector2Int ToField(GraphNode node)
        {
            return ((Vector3)node.position).ToGrid();
        }

        private bool WasClickedOnUnavailableLocation(Path p)
        {
            // Only a one-node path counts, meaning the start and end lie on the same node.
            if (p.path.Count != 1)
            {
                return false;
            }

            if (MapService.IsFieldEmpty(initialPos.ToGrid()))
            {
                return false;
            }

            // Reports the spot as unavailable when the start cell holds an object and the end cell
            // holds that same object.
            return MapService.GetObjectOn(initialPos.ToGrid()) == MapService.GetObjectOn(endPos.ToGrid());
        }
    }
}
