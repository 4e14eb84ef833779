/*
 * Shows recipe overlays on every workshop, farm, gatherer hut, collector and mine while the
 * highlight-recipes action is held. A press is accepted only when input is unlocked, harvest mode
 * is off and the full HUD space is not locked. LateUpdate then rebuilds all five pools every
 * frame, and each pool grows through GetOrCreate and passes its surplus to HideRest. Release
 * clears isActive and hides every overlay in all pools.
 */
using System.Collections.Generic;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Buildings.UI
{
    public class RecipesOverlaysManager : GameMB
    {
        [SerializeField] List<WorkshopRecipesOverlay> workshops = new();
        [SerializeField] List<FarmRecipesOverlay> farms = new();
        [SerializeField] List<GathererRecipesOverlay> huts = new();
        [SerializeField] List<CollectorRecipesOverlay> collectors = new();
        [SerializeField] List<MineRecipesOverlay> mines = new();
        bool isActive;

        void OnEnable()
        {
            MB.InputConfig.HighlightRecipes.performed += OnHighlightStarted;
            MB.InputConfig.HighlightRecipes.canceled += OnHighlightFinished;
        }


        void OnDisable()
        {
            MB.InputConfig.HighlightRecipes.performed -= OnHighlightStarted;
            MB.InputConfig.HighlightRecipes.canceled -= OnHighlightFinished;
        }

        void OnHighlightStarted(InputAction.CallbackContext context)
        {
            if (MB.InputService.IsLocked()) return;
            if (ModeService.HarvestMode.Value) return;
            if (HUDService.IsLockedSpace(HUDPart.Full)) return;
            isActive = true;
            // Called directly so the overlays appear in this frame instead of the next. A repeated
            // press only rebuilds them again.
            LateUpdate();
        }

        void OnHighlightFinished(InputAction.CallbackContext context)
        {
            // A release without an accepted press does nothing, for example when harvest mode
            // blocked the press.
            if (!isActive) return;

            isActive = false;
            HideAll();
        }

        /// <summary>
        /// Hides every pooled overlay, including those HideRest already hid.
        /// </summary>
        void HideAll()
        {
            foreach (var overlay in workshops) overlay.Hide();
            foreach (var overlay in farms) overlay.Hide();
            foreach (var overlay in huts) overlay.Hide();
            foreach (var overlay in collectors) overlay.Hide();
            foreach (var overlay in mines) overlay.Hide();
        }

        void ShowAll()
        {
            ShowWorkshops();
            ShowFarms();
            ShowHuts();
            ShowCollectors();
            ShowMines();
        }

        void ShowWorkshops()
        {
            var i = 0;
            // Index i counts buildings of this type only. Each building type has its own pool, so
            // a workshop overlay is never reused for a farm.
            foreach (var p in GameMB.BuildingsService.Workshops.Values)
            {
                GetOrCreate(workshops, i++).SetUp(p);
            }

            HideRest(workshops, i);
        }

        void ShowFarms()
        {
            var i = 0;
            foreach (var p in GameMB.BuildingsService.Farms.Values)
            {
                GetOrCreate(farms, i++).SetUp(p);
            }

            HideRest(farms, i);
        }

        void ShowHuts()
        {
            var i = 0;
            foreach (var p in GameMB.BuildingsService.GathererHuts.Values)
            {
                GetOrCreate(huts, i++).SetUp(p);
            }

            HideRest(huts, i);
        }

        void ShowCollectors()
        {
            var i = 0;
            foreach (var p in GameMB.BuildingsService.Collectors.Values)
            {
                GetOrCreate(collectors, i++).SetUp(p);
            }

            HideRest(collectors, i);
        }

        void ShowMines()
        {
            var i = 0;
            foreach (var p in GameMB.BuildingsService.Mines.Values)
            {
                GetOrCreate(mines, i++).SetUp(p);
            }

            HideRest(mines, i);
        }

        void LateUpdate()
        {
            // Polled each frame, so buildings added or removed while the key is held show up or
            // disappear on the next frame.
            if (isActive) ShowAll();
        }

        void EditorSetUp()
        {
            EnsureArray(workshops, out workshops);
            EnsureArray(farms, out farms);
            EnsureArray(huts, out huts);
            EnsureArray(collectors, out collectors);
            EnsureArray(mines, out mines);
        }
    }
}
