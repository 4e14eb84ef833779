/*
 * Shows indicators for ore spots, either while the HighlightResources input is held or when
 * OreService requests a highlight for a mine. Both paths run the same pass over every ore in
 * OreService and use only spots whose field is empty and is not a glade. The mine is passed along
 * only on the service path, so only then can indicators check coverage.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects.Controller;
using UnityEngine;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;


using UniRx;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;
using Sirenix.Serialization;
using Rendania;
using Rendania.Buildings.Orders;
using Rendania.Buildings.UI;
using Rendania.Services;
using Rendania.Model;
using static Rendania.MB;
using Rendania.Controller;
using Rendania.Buildings.Terrain;
using Rendania.Model.State;
using Rendania.MapObjects;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.WorldMap.UI;
using Rendania.View.UI;
using Newtonsoft.Json;
using TMPro;
namespace Rendania.MapObjects.UI
{
    public class OreIndicatorsController : GameMB
    {
        [SerializeField]
        private List<OreIndicator> indicators;

        private void OnEnable()
        {
            InputConfig.HighlightResources.performed += HighlightAll;
            InputConfig.HighlightResources.canceled += UnhighlightAll;
        }
        private void OnDisable()
        {
            InputConfig.HighlightResources.performed -= HighlightAll;
            InputConfig.HighlightResources.canceled -= UnhighlightAll;
        }
        private void Start()
        {
            PrepareForEvents();
        }
        private void PrepareForEvents()
        {
            GameMB.OreService.OnHighlightRequested.Subscribe(HighlightForMine).AddTo(this);
            // Any unhighlight request hides every indicator, and its payload is ignored.
            GameMB.OreService.OnUnhiglightRequested.Subscribe(_=>UnhighlightAll()).AddTo(this);
        }
        private void UnhighlightAll(InputAction.CallbackContext context)
        {
            UnhighlightAll();
        }
        /// <summary>
        /// Hides all indicators when the key is released, including those from a mine request.
        /// Nothing is restored afterwards.
        /// </summary>
        private void UnhighlightAll()
        {
            this.HideRest<OreIndicator>(indicators, 0);
        }
        private void HighlightAll(InputAction.CallbackContext context)
        {
            // While input is locked the key does nothing. Service requests are not gated.
            if (MB.InputService.IsLocked())
            {
                return;
            }
            Highlight();
        }
        private void HighlightForMine(Mine mine)
        {
            Highlight(mine);
        }
        private void Highlight(Mine mine = null)
        {
            // Indicators are reused by position. Example: with 4 ore spots of which 2 pass
            // ShouldShow, slots 0 and 1 are set up and the rest are hidden.
            int slotIndex = 0;
            foreach (Ore value in GameMB.OreService.Ore.Values)
            {
                if (ShouldShow(value))
                {
                    this.GetOrCreate<OreIndicator>(indicators, slotIndex++).SetUp(value, mine);
                }
            }
            this.HideRest<OreIndicator>(indicators, slotIndex);
        }
        private bool ShouldShow(Ore ore)
        {
            return GameMB.MapService.IsFieldEmpty(ore.Field) && !GameMB.GladesService.IsGlade(ore.Field);
        }
        private void EditorSetUp()
        {
            this.EnsureArray<OreIndicator>(indicators, out indicators, null, 0);
        }
    }
}
