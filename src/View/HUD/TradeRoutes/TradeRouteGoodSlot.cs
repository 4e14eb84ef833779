/*
 * Shows a clickable good icon with an amount counter and a hover tooltip for trade-route lists.
 * SetUp stores the good reference and a click callback, clears the picked flag and shows the slot.
 * The owner then calls Pick or Unpick, and UpdateView, which choose the icon material and whether
 * the button is clickable. Clicks reach the callback through a UniRx subscription, with this slot
 * as the argument.
 */
using System;
using Rendania.Services.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TradeRouteGoodSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Button button;
        [SerializeField] Image icon;
        [SerializeField] TMP_Text counter;
        [SerializeField] GoodTooltipMode tooltipMode;

        public Model.Good Good { get; private set; }

        Model.GoodRef good;
        Action<TradeRouteGoodSlot> onClick;
        bool picked;

        void Start()
        {
            // AddTo ties the subscription to this component, so it is disposed together with it.
            button.OnClickAsObservable().Subscribe(_ => OnClick()).AddTo(this);
        }

        public void SetUp(Model.GoodRef good, Action<TradeRouteGoodSlot> onClick)
        {
            this.good = good;
            this.onClick = onClick;
            // Good is computed once, here, from the reference, so it matches the amount given at
            // SetUp.
            Good = good.ToGood();

            SetUpAmount();
            // The picked flag is reset on each SetUp, but the material only changes the next time
            // UpdateView is called.
            Unpick();
            SetActive(true);
        }

        void SetUpAmount()
        {
            counter.text = good.amount.ToString();
        }

        void OnClick()
        {
            onClick(this);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            GetTooltip()?.Show(RectTransform, GetTooltipSettings(), good.good, tooltipMode);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            GetTooltip()?.Hide(RectTransform);
        }

        GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        TooltipSettings GetTooltipSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        public void UpdateView(State state)
        {
            icon.sprite = good.good.icon;
            icon.material = GetMaterialFor(state);
            // Only NotAvailable disables the button. Idle and Active both stay clickable.
            button.interactable = state == State.Active || state == State.Idle;
        }

        Material GetMaterialFor(State state)
        {
            // Greyscale for NotAvailable takes priority over the picked green tint. A null
            // material lets the Image use its default.
            if (state == State.NotAvailable) return MB.Prefabs.UIGreyscaleMaterial;
            if (picked) return MB.Prefabs.UIGreenGreyscaleMaterial;
            return null;
        }

        public void Pick()
        {
            picked = true;
        }

        public void Unpick()
        {
            picked = false;
        }

        /// <summary>
        /// Hiding the tooltip on disable keeps it from staying open when the slot vanishes before a
        /// pointer-exit arrives.
        /// </summary>
        void OnDisable()
        {
            GetTooltip()?.Hide(RectTransform);
        }

        #region Editor

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(counter, out counter, "Counter/Text");
        }

        #endregion

        public enum State
        {
            Idle,
            Active,
            NotAvailable
        }
    }
}
