/*
 * Shows pooled grid-area visuals around buildings on request and returns them to the pool on
 * release. Requests and releases arrive as blackboard events. The dictionary maps each owner
 * building to the instance it was given, so a release returns that exact object. Each building may
 * have at most one area shown at a time.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapTools;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Buildings
{
    public class BuildingsAreaController : GameMB
    {
        /// <summary>
        /// Holds one entry per building from its area request until its release.
        /// </summary>
        private readonly Dictionary<Building, GridArea> areas = new Dictionary<Building, GridArea>();

        [SerializeField] private GridArea prefab;

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            GameBlackboardService.OnBuildingAreaRequested
                .Subscribe(ShowArea).AddTo(this);

            GameBlackboardService.OnBuildingAreaReleased
                .Subscribe(HideArea).AddTo(this);
        }

        private void ShowArea(AreaRequest request)
        {
            if (DebugModes.Assertions)
            {
                // A duplicate request fails this assertion when assertions are on. Without
                // assertions, Dictionary.Add throws ArgumentException instead.
                Assert.IsFalse(areas.ContainsKey(request.owner),
                    $"Already displaying area for {request.owner}");
            }

            var area = PoolService.Get(prefab, null, true);
            area.SetUp(request.radius);
            // The area is centered on the owner's Center using the requested radius.
            area.Show(request.radius, request.owner.Center);

            areas.Add(request.owner, area);
        }

        private void HideArea(Building owner)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(areas.ContainsKey(owner),
                    $"No area exist for {owner}");
            }

            // Without assertions, releasing a building with no area throws KeyNotFoundException
            // from the indexer. The instance is returned to the pool before its entry is removed.
            PoolService.Return(prefab, areas[owner]);
            areas.Remove(owner);
        }
    }

    /// <summary>
    /// Payload of OnBuildingAreaRequested: which building wants an area and how large it is.
    /// </summary>
    public class AreaRequest
    {
        public Building owner;
        public float radius;

        public AreaRequest(Building owner, float radius)
        {
            this.owner = owner;
            this.radius = radius;
        }
    }
}
