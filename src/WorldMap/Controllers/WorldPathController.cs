/*
 * Draws the route from the last town to the hovered field with start, end and middle markers. On
 * every pointer move, a field that can't be picked, a missing last town or a missing path hides
 * all markers. Otherwise each marker is placed on a path field and rotated from that field toward
 * the next one. Intermediate capital fields get no marker. Middle markers are fetched or created
 * on demand, and the leftover ones are hidden.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    public class WorldPathController : WorldMB
    {
        [Header("Manual Refs")]
        [SerializeField] Transform start;
        [SerializeField] Transform end;
        [SerializeField] List<Transform> middle;


        void Start()
        {
            PrepareForEvents();
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnPointerMovedOnField.Subscribe(OnPointerMovedOnField).AddTo(this);
        }


        void OnPointerMovedOnField(Vector3Int cubicPos)
        {
            if (!WorldMapService.CanBePicked(cubicPos))
            {
                Hide();
                return;
            }

            ShowField(WorldMapService.GetField(cubicPos));
        }


        void Hide()
        {
            start.SetActive(false);
            end.SetActive(false);
            this.HideRest(middle, 0);
        }


        void ShowField(WorldField targetField)
        {
            var lastTown = GetLastTown();
            if (lastTown == null)
            {
                Hide();
                return;
            }

            var path = WorldPathfindingService.GetPath(lastTown, targetField);
            if (path == null)
            {
                Hide();
                return;
            }

            // Indexing path[1] and path[Count - 2] needs a path of at least two fields. The start
            // marker aims from itself toward the second field, and the end marker aims along the
            // last step.
            SetUp(path.First(), start, start, path[1].transform);
            SetUp(path.Last(), end, path[path.Count - 2].transform, path[path.Count - 1].transform);
            // Example: with five non-capital fields, intermediates 1 to 3 use middle indices 1, 2
            // and 3, and HideRest then gets 4.
            var index = 1;
            for (var i = 1; i < path.Count - 1; i++)
            {
                if (path[i].IsCapitalField())
                    continue;

                SetUp(path[i],
                    this.GetOrCreate(middle, index++),
                    path[i].transform,
                    path[i + 1].transform);
            }

            this.HideRest(middle, index);
        }


        void SetUp(WorldField field, Transform marker, Transform rotateFrom, Transform rotateTowards)
        {
            marker.localPosition = WorldMapUtils.CubicToWorld(field.CubicPos);
            RectUtils.LookAt2D(
                marker,
                rotateFrom.position,
                rotateTowards.position,
                90);
            marker.SetActive(true);
        }


        WorldField GetLastTown()
        {
            return WorldMapService
                .GetField(WorldMapService.FindLastTown().field);
        }
    }
}
