/*
 * Tooltip for an active route. It fills its town name and its good, fuel and price slots from a
 * RouteState, then calls the base AnimateShow with the hovered rect.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Rendania.Model.State;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.TradeRoutes
{
    public class ActiveRouteSlotTooltip : Tooltip
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private GoodSlot good;
        [SerializeField] private GoodSlot fuel;
        [SerializeField] private GoodSlot price;

        private RouteState state;

        public void Show(RectTransform rect, RouteState state)
        {
            this.state = state;
            SetUpTexts();
            SetUpSlots();
            AnimateShow(rect);
        }

        private void SetUpTexts()
        {
            // When hasStaticName is set, townName is passed through GetText; otherwise it is shown
            // exactly as stored.
            nameText.text = state.hasStaticName
                ? GetText(state.townName)
                : state.townName;
        }

        private void SetUpSlots()
        {
            good.SetUp(state.good);
            fuel.SetUp(state.fuel);
            price.SetUp(state.price);
        }

        protected override void EditorSetUp()
        {
            // Runs the base setup first, then passes each reference and its child path under this
            // object to EnsureComponent.
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(good, out good, "Slots/Good");
            this.EnsureComponent(fuel, out fuel, "Slots/Fuel");
            this.EnsureComponent(price, out price, "Slots/Price");
        }
    }
}
