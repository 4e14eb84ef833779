/*
 * Shows indicators for springs, either while the HighlightResources input is held or when
 * SpringsService requests a highlight for an extractor. Both paths walk every spring in
 * SpringsService and use only those that are available and have no extractor yet. The extractor is
 * passed to each indicator only on the service path, and it is null for the key path.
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
    public class SpringsIndicatorController : GameMB
    {
        [SerializeField]
        private List<SpringIndicator> indicators;

        /// <summary>
        /// Handlers are removed in OnDisable, so a disabled controller ignores the key.
        /// </summary>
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
            GameMB.SpringsService.OnHighlightRequested.Subscribe(HighlightForExtractor).AddTo(this);
            // An unhighlight request hides every indicator and ignores its payload, just as key
            // release does.
            GameMB.SpringsService.OnUnhiglightRequested.Subscribe(_=> UnhighlightAll()).AddTo(this);
        }
        private void UnhighlightAll(InputAction.CallbackContext context)
        {
            UnhighlightAll();
        }
        private void UnhighlightAll()
        {
            this.HideRest<SpringIndicator>(indicators, 0);
        }
        private void HighlightAll(InputAction.CallbackContext context)
        {
            // Locked input makes the key do nothing, but service requests still go through.
            if (MB.InputService.IsLocked())
            {
                return;
            }
            Highlight();
        }
        private void HighlightForExtractor(Extractor extractor)
        {
            Highlight(extractor);
        }
        private void Highlight(Extractor extractor = null)
        {
            // Slots are reused by index. Example: with 6 springs of which 2 qualify, slots 0 and 1
            // are set up and all later ones are hidden.
            int slotIndex = 0;
            foreach (Spring value in GameMB.SpringsService.Springs.Values)
            {
                if (ShouldShow(value))
                {
                    this.GetOrCreate<SpringIndicator>(indicators, slotIndex++).SetUp(value, extractor);
                }
            }
            this.HideRest<SpringIndicator>(indicators, slotIndex);
        }
        private bool ShouldShow(Spring spring)
        {
            return spring.State.isAvailable && !spring.HasExtractor();
        }
        private void EditorSetUp()
        {
            this.EnsureArray<SpringIndicator>(indicators, out indicators, null, 0);
        }
    }
}
