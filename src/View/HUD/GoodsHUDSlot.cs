/*
 * One entry in the HUD goods row. It shows a good's icon, its live stored amount, a limit marker
 * and a trend marker, and it opens a good tooltip on hover. GoodsHUD reuses slots by calling SetUp
 * with a new good. SetUp replaces the model, refreshes every part and activates the slot. The
 * limit marker is refreshed again whenever storage limits change, and the counter is refreshed
 * every frame.
 */
using Rendania.Controller.Editor;
using Rendania.Model;
using Rendania.View.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class GoodsHUDSlot : GameMB, ISlot
    {

        [SerializeField] private Image icon;
        [SerializeField] private GameObject limitMarker;
        [SerializeField] private CounterText counter;
        [SerializeField] private GoodTrendMarker trendMarker;
        [SerializeField] private TooltipTrigger trigger;

        /// <summary>
        /// Set by SetUp. The limit subscription, the per-frame update and the tooltip all read this
        /// model.
        /// </summary>
        private GoodModel model;

        private void Start()
        {
            trigger.OnPointerEnter
            .Subscribe(OnPointerEnter)
            .AddTo(this);
            trigger.OnPointerExit
                .Subscribe(OnPointerExit)
                .AddTo(this);

            // Any limit change refreshes this slot's marker, whichever good the change was for.
            StoragePrefsService.OnLimitChanged
                .Subscribe(_ => SetUpLimitMarker())
                .AddTo(this);
        }


        #region Setup

        public void SetUp(GoodModel model)
        {
            this.model = model;

            // Each of these steps reads the model field that was just assigned, so the assignment
            // must come first.
            SetUpIcon();
            SetUpTrend();
            SetUpLimitMarker();

            // Called directly so the new good's amount shows right away, before the next frame.
            Update();

            SetActive(true);
        }

        private void SetUpIcon() => icon.sprite = model.icon;

        private void SetUpTrend() => trendMarker.SetUp(model);

        private void SetUpLimitMarker() => limitMarker.SetActive(
            StoragePrefsService.IsLimitActive(model.Name));

        #endregion

        #region Events

        /// <summary>
        /// As a Unity message, this runs every frame while the slot is enabled, keeping the counter
        /// equal to the stored amount.
        /// </summary>
        private void Update()
        {
            var amount = StorageService.GetAmount(model.Name);
            UpdateCounter(amount);
        }

        public void UpdateCounter(int amount) => counter.Set(amount);

        private void OnPointerEnter(PointerEventData eventData)
        {
            GetTooltip()?.Show(RectTransform, GetTooltipSettings(), model);
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            GetTooltip()?.Hide(RectTransform);
        }

        #endregion

        #region Utils

        private GoodTooltip GetTooltip() => TooltipsService.Get<GoodTooltip>();
        /// <summary>
        /// Returns null when this object has no TooltipSettingsOverride, so the tooltip is shown
        /// with null settings.
        /// </summary>
        private TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

        #endregion

        private void EditorSetUp()
        {
            EnsureComponent(trigger, out trigger);
            EnsureComponent(icon, out icon, name: "Icon");
            EnsureComponent(counter, out counter, name: "Counter");
            EnsureComponent(trendMarker, out trendMarker, name: "TrendMarker");
            EnsureComponent(limitMarker, out limitMarker, name: "LimitMarker");
        }
    }
}
