/*
 * Shows a BuildingIndicator over relics that RelicsService asks to highlight, and hides it when
 * the request is released. Each request is resolved to a GladeObjectState through FindRelicFor.
 * The shown map links each highlighted relic to its indicator, which prevents duplicates. Hidden
 * indicators are deactivated and kept in pool for reuse, and new ones are instantiated from the
 * prefab only when the pool is empty.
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
    public class RelicsIndicatorsController : GameMB
    {
        [Header("Manul Refs")]
        [SerializeField]
        private BuildingIndicator indicatorPrefab;

        private readonly Dictionary<GladeObjectState, BuildingIndicator> shown = new Dictionary<GladeObjectState, BuildingIndicator>();

        private readonly List<BuildingIndicator> pool = new List<BuildingIndicator>();

        private void Start()
        {
            PrepareForEvents();
        }
        private void PrepareForEvents()
        {
            GameMB.RelicsService.OnRelicsHighlightRequested.Subscribe(Highlight).AddTo(this);
            GameMB.RelicsService.OnRelicsHighlightReleased.Subscribe(Hide).AddTo(this);
        }
        private void Highlight(RelicsHighlightRequest request)
        {
            GladeObjectState gladeObjectState = GameMB.RelicsService.FindRelicFor(request);
            // Requests that resolve to no relic, or to a relic already shown, are ignored.
            if (gladeObjectState != null && !shown.ContainsKey(gladeObjectState))
            {
                Show(gladeObjectState);
            }
        }
        private void Show(GladeObjectState relic)
        {
            BuildingIndicator fromPool = GetFromPool();
            shown.Add(relic, fromPool);
            fromPool.SetUp(GetCenterFor(relic, MB.Settings.GetRelic(relic.name)), GetIconFor(MB.Settings.GetRelic(relic.name)));
        }
        private Sprite GetIconFor(RelicModel relicModel)
        {
            // A set override icon wins over the relic's own icon.
            return relicModel.overrideIndicatorIcon != null ? relicModel.overrideIndicatorIcon : relicModel.icon;
        }
        private void Hide(RelicsHighlightRequest request)
        {
            GladeObjectState gladeObjectState = GameMB.RelicsService.FindRelicFor(request);
            if (gladeObjectState != null && shown.ContainsKey(gladeObjectState))
            {
                Hide(gladeObjectState, shown[gladeObjectState]);
            }
        }
        /// <summary>
        /// Deactivates the indicator, returns it to the pool and forgets the relic, so a later
        /// request can show that relic again.
        /// </summary>
        private void Hide(GladeObjectState relic, BuildingIndicator indicator)
        {
            indicator.SetActive(false);
            pool.Add(indicator);
            shown.Remove(relic);
        }
        /// <summary>
        /// Takes the oldest pooled indicator first. A new instance is parented under this
        /// controller's transform.
        /// </summary>
        private BuildingIndicator GetFromPool()
        {
            if (pool.Count == 0)
            {
                return Instantiate(indicatorPrefab, base.transform);
            }
            BuildingIndicator result = pool[0];
            pool.RemoveAt(0);
            return result;
        }
        /// <summary>
        /// Offsets the field's world position by half the relic size on x and z. Example: size
        /// (3,2) adds (1.5, 0, 1).
        /// </summary>
        private Vector3 GetCenterFor(GladeObjectState relic, RelicModel model)
        {
            return relic.field.ToWorld() + new Vector3(model.size.x / 2f, 0f, model.size.y / 2f);
        }
    }
}
