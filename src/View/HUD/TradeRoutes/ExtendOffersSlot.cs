/*
 * Button that buys an extra trade offer for one trade town. SetUp stores the TradeTownState.
 * Update enables the button only while the town can afford an extension and has not reached its
 * offer cap, and a click asks TradeRoutesService to extend. The tooltip header and description are
 * passed as methods, so their text comes from the current state whenever the trigger calls them.
 */
using Rendania.Model;
using Rendania.Services.Localization;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class ExtendOffersSlot : GameMB
    {
        [SerializeField] private Button button;
        [SerializeField] private SimpleTooltipRemoteTrigger tooltipTrigger;

        private TradeTownState state;

        private void Start()
        {
            StartButtons();
            StartTriggers();
        }

        private void StartButtons()
        {
            button.AddCallback(OnClick);
        }

        private void StartTriggers()
        {
            tooltipTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }

        public void SetUp(TradeTownState state)
        {
            this.state = state;
            Update();
        }

        private void Update() => button.interactable = CanBuy();

        private bool CanBuy() => CanAfford() && !ReachedMaxOffers();

        private bool ReachedMaxOffers() => TradeRoutesService.ReachedMaxOffers(state);

        private bool CanAfford() => TradeRoutesService.CanExtendOffer(state);

        private void OnClick()
        {
            TradeRoutesService.ExtendOffer(state);
        }

        private string GetTooltipHeader() => GetText("GameUI_TradeRoutesPopup_ExtendOffers");

        /// <summary>
        /// Once the cap is reached, the description switches to the max text; otherwise it includes
        /// the current extension price formatted by ToIconNameString.
        /// </summary>
        private string GetTooltipDesc() =>
            ReachedMaxOffers()
                ? GetText("GameUI_TradeRoutesPopup_ExtendOffers_Max")
                : GetText(
                    "GameUI_TradeRoutesPopup_ExtendOffers_Desc",
                    TradeRoutesService.GetOfferExtendingPrice(state).ToIconNameString(Settings)
                );

        private void EditorSetUp()
        {
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent(button, out button, "Button");
        }
    }
}
