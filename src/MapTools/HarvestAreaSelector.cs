/*
 * Drives the harvest selection circle. Turning harvest mode on shows the content, sends
 * OnPointerLocked and starts a per-frame routine. Turning it off disposes the routine, hides the
 * content, sends OnPointerReleased and clears the current harvest request. Each frame picks the
 * radius, scales the circle and moves it to the pointer. When the mouse is over the world, it
 * marks or unmarks natural resources inside the circle whose good matches the request. Holding
 * Control skips glade-edge resources, and holding Alternative inverts the request's cancel flag.
 */
using System;
using System.Collections.Generic;
using Rendania.MapObjects;
using Rendania.Services;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.MapTools
{
    public class HarvestAreaSelector : GameMB
    {
        [SerializeField]
        float radius = 2;
        [SerializeField]
        float altRadius = 1;
        [Space]
        [SerializeField]
        GameObject content;
        [SerializeField]
        Transform toMove;
        [SerializeField]
        Transform toScale;

        /// <summary>
        /// Not null only while harvest mode is running, which stops a second start from creating a
        /// duplicate routine.
        /// </summary>
        IDisposable routine;
        float activeRadius;

        /// <summary>
        /// Dereferences the request, so it is read only while the routine runs and a request is
        /// set.
        /// </summary>
        string Current => GameMB.ResourcesService.CurrentHarvestRequest.Value.goodName;
        Dictionary<Vector2Int, NaturalResource> Map => GameMB.ResourcesService.NaturalResources;

        void Start()
        {
            Subscribe();
            // Hiding at start also sends OnPointerReleased once, before any harvest begins.
            Hide();
        }

        void Show()
        {
            content.SetActive(true);
            GameMB.GameBlackboardService.OnPointerLocked.OnNext(this);
        }

        void Hide()
        {
            content.SetActive(false);
            GameMB.GameBlackboardService.OnPointerReleased.OnNext(this);
        }

        void Subscribe()
        {
            GameMB.ModeService
                .HarvestMode
                .Where(isOn => isOn)
                .Subscribe(_ => OnHarvestingStarted(GameMB.ResourcesService.CurrentHarvestRequest.Value))
                .AddTo(this);

            GameMB.ModeService
                .HarvestMode
                .Where(isOn => !isOn)
                .Subscribe(_ => CancelHarvesting())
                .AddTo(this);
        }

        void OnHarvestingStarted(HarvestRequest request)
        {
            if (routine != null)
            {
                return;
            }

            Show();
            routine = MB.RXService
                .EveryUpdate()
                .Subscribe(_ => UpdateInput())
                .AddTo(this);
        }

        void CancelHarvesting()
        {
            routine?.Dispose();
            routine = null;
            Hide();
            // Clearing the request ends the harvest that this selection was serving.
            GameMB.ResourcesService.CurrentHarvestRequest.Value = null;
        }

        void UpdateInput()
        {
            UpdateSize();

            var pos = GameMB.GameInputService.PointerPosition.Value;
            UpdateSelection(pos);

            if (MB.InputService.IsWorldMouse())
            {
                UpdateHighlight(pos);
            }
        }

        void UpdateSize()
        {
            var useAltRadius = MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore);
            // While the "more" modifier is held, altRadius (default 1) is used in place of radius
            // (default 2).
            activeRadius = useAltRadius
                ? altRadius
                : radius;
            toScale.SetScale(activeRadius);
        }

        void UpdateSelection(Vector3 pos)
        {
            toMove.localPosition = pos;
        }

        void UpdateHighlight(Vector3 pos)
        {
            // Builds a square of offsets around the pointer. For activeRadius 2, x and y each run
            // from -2 to 1, giving 16 candidate cells; the distance check below keeps only those
            // inside the circle.
            int min = Mathf.FloorToInt(-activeRadius);
            int max = Mathf.CeilToInt(activeRadius);

            for (int x = min; x < max; x++)
            {
                for (int y = min; y < max; y++)
                {
                    // Resources are keyed by the pointer's x and z plus the offset, each rounded
                    // to the nearest integer.
                    Vector2Int coord = new Vector2Int(Mathf.RoundToInt(pos.x + x), Mathf.RoundToInt(pos.z + y));

                    if (!Map.TryGetValue(coord, out var resource))
                    {
                        continue;
                    }

                    if (resource.Model.RefGoodName != Current)
                    {
                        continue;
                    }

                    // The distance runs from the resource centre to the selection's position
                    // flattened to y = 0. A resource exactly at the radius is excluded.
                    if (Vector3.Distance(resource.Center, new Vector3(toMove.position.x, 0, toMove.position.z)) >= activeRadius)
                    {
                        continue;
                    }

                    // Each matching resource inside the circle is marked on every frame, or
                    // unmarked when IsCancel holds.
                    SwitchHighlight(resource, !IsCancel());
                }
            }
        }

        void SwitchHighlight(NaturalResource resource, bool shouldHighlight)
        {
            if (shouldHighlight)
            {
                Mark(resource);
            }
            else
            {
                Unmark(resource);
            }
        }

        void Unmark(NaturalResource resource)
        {
            resource.Unmark();
        }

        void Mark(NaturalResource resource)
        {
            // In no-edge mode an edge resource is unmarked rather than left alone, so sweeping
            // over it with Control held clears an earlier mark.
            if (IsNoEdgeMode() && IsOnEdge(resource))
            {
                resource.Unmark();
            }
            else
            {
                resource.Mark();
            }
        }

        bool IsOnEdge(NaturalResource resource)
        {
            return resource.State.isGladeEdge;
        }

        bool IsNoEdgeMode()
        {
            return MB.InputService.IsTriggering(MB.InputConfig.InputModifierControl);
        }

        bool IsCancel()
        {
            // Alternative flips the request's cancel flag: a request with isCancel false, with
            // Alternative held, gives true, so resources are unmarked.
            return MB.InputService.IsTriggering(MB.InputConfig.InputModifierAlternative)
                ? !GameMB.ResourcesService.CurrentHarvestRequest.Value.isCancel
                : GameMB.ResourcesService.CurrentHarvestRequest.Value.isCancel;
        }

        void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content");
            this.EnsureComponent(toMove , out toMove , "Content/Selection");
            this.EnsureComponent(toScale, out toScale, "Content/Selection/Circle");
        }
    }
}
