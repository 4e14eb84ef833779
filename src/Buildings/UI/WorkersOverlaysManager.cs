/*
 * Shows a workers overlay on each production building whose workplaces are active and not empty,
 * while race mode is on. Start subscribes to the race mode value: true turns the overlays on and
 * false turns them off. While they are on, LateUpdate reassigns overlays to buildings in order,
 * hides the surplus and repositions each active overlay. New overlays are created from the prefab
 * under overlaysParent only when more are needed, and are kept for reuse.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class WorkersOverlaysManager : GameMB
    {
        [SerializeField] Transform overlaysParent;
        [SerializeField] BuildingWorkersOverlay prefab;

        List<BuildingWorkersOverlay> overlays = new();
        bool isActive;

        void Start() => SubscribeForMode();

        void SubscribeForMode()
        {
            // AddTo(this) disposes both subscriptions when this object is destroyed.
            ModeService.RaceMode.Where(_ => _ is true).Subscribe(_ => OnModeStart()).AddTo(this);
            ModeService.RaceMode.Where(_ => _ is false).Subscribe(_ => OnModeEnd()).AddTo(this);
        }

        void OnModeStart()
        {
            isActive = true;
            LateUpdate();
        }

        void OnModeEnd()
        {
            isActive = false;
            HideAll();
        }

        void HideAll()
        {
            foreach (var overlay in overlays)
            {
                overlay.Hide();
            }
        }

        void ShowAll()
        {
            var i = 0;

            foreach (var p in GameMB.BuildingsService.ProductionBuildings)
            {
                if (!p.AreWorkplacesActive) continue;
                // Buildings without workplaces are skipped even when their workplaces are active,
                // so they take no overlay index.
                if(p.Workplaces.Length == 0) continue;
                
                Show(p, i++);
            }

            for (var j = i; j < overlays.Count; j++)
            {
                overlays[j].Hide();
            }
        }

        void Show(ProductionBuilding productionBuilding, int index)
        {
            GetOverlay(index)
                .SetUp(productionBuilding);
        }

        BuildingWorkersOverlay GetOverlay(int index)
        {
            // Adds at most one overlay per call, so indices must be requested in increasing order
            // from 0, as ShowAll does.
            if (index >= overlays.Count)
            {
                overlays.Add(Instantiate(prefab, overlaysParent));
            }

            return overlays[index];
        }

        void LateUpdate()
        {
            if (!isActive) return;
            
            UpdateOverlays();
        }

        void UpdateOverlays()
        {
            ShowAll();
            UpdatePositions();
        }

        void UpdatePositions()
        {
            foreach (var overlay in overlays)
            {
                if (!overlay.ActiveSelf) continue;
                overlay.UpdatePositon();
            }
        }

        void EditorSetUp()
        {
            EnsureComponent(overlaysParent, out overlaysParent, "OverlaysParent");
        }
    }
}
