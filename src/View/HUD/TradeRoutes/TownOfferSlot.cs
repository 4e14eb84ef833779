/*
 * Shows one town's trade offer as a row: the good, its price, the fuel it needs, the travel time
 * and an amount the player can raise or lower. SetUp stores the offer state and then does one of
 * two things: it shows the accepted view, or it fills the slots and texts. The amount buttons
 * change state.amount in place and then refill everything, so all totals follow the new amount.
 * Every frame, Update checks again whether the offer can be accepted. While it can't, the accept
 * button's tooltip lists the reasons.
 */
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TownOfferSlot : GameMB
    {
        [SerializeField] GameObject mainContent;
        [SerializeField] GameObject acceptedContent;
        [SerializeField] GoodSlot good;
        [SerializeField] GoodSlot price;
        [SerializeField] GoodSlot fuel;
        [SerializeField] Button button;
        [SerializeField] Button moreButton;
        [SerializeField] Button lessButton;
        [SerializeField] TMP_Text amountText;
        [SerializeField] TMP_Text timeText;
        [SerializeField] SimpleTooltipRemoteTrigger buttonTrigger;

        Rendania.Model.Configs.TradeRoutesConfig Config => MB.Settings.tradeRoutesConfig;
        TownOfferState state;

        void Start()
        {
            StartButtons();
            StartTriggers();
        }

        void StartButtons()
        {
            button.AddCallback(AcceptOffer);
            moreButton.AddCallback(MoreClicked);
            lessButton.AddCallback(LessClicked);
        }

        void StartTriggers()
        {
            buttonTrigger.SetUp(GetButtonTooltipDesc);
        }

        /// <summary>
        /// An accepted offer skips slot, text and button setup and only turns on the accepted
        /// content, so its good, price and fuel slots keep whatever they showed before.
        /// </summary>
        public void SetUp(TownOfferState state)
        {
            this.state = state;
            if (state.accpeted)
            {
                SwitchContent(true);
                SetAsLast();
                SetActive(true);
                return;
            }
            SetUpSlots();
            SetUpTexts();
            // Update is called directly here so the button states are right on the first shown
            // frame instead of one frame later.
            Update();
            SetAsLast();
            SwitchContent(false);
            SetActive(true);
        }

        void SwitchContent(bool isAccepted)
        {
            mainContent.SetActive(!isAccepted);
            acceptedContent.SetActive(isAccepted);
        }

        void SetUpSlots()
        {
            good.SetUp(TradeRoutesService.GetFullGood(state));
            price.SetUp(TradeRoutesService.GetFullPrice(state));
            fuel.SetUp(TradeRoutesService.GetFullFuel(state));
        }

        void SetUpTexts()
        {
            // The full travel time for the offer goes through EffectsService before it is
            // formatted, so the timer shows that adjusted value and not the raw route time.
            timeText.text = RichTextService.GetMinSecTimer(EffectsService.GetTradeRoutesTravelTime(TradeRoutesService.GetFullTravelTime(state)));
            amountText.text = $"x{state.amount}";
        }

        void AcceptOffer()
        {
            TradeRoutesService.AcceptOffer(state);
        }

        /// <summary>
        /// Unity runs this every frame, so the button states follow changes in goods, fuel or the
        /// route limit without any event.
        /// </summary>
        void Update()
        {
            UpdateAcceptButton();
            UpdateAmountButtons();
        }

        void UpdateAcceptButton()
        {
            button.interactable = CanAccept();
            // The tooltip with the blocked reasons only reacts while the accept button is
            // disabled.
            buttonTrigger.enabled = !button.interactable;
        }

        bool CanAccept() => TradeRoutesService.CanAccept(state);

        void UpdateAmountButtons()
        {
            // These checks keep amount between 1 and Config.maxOfferAmount as long as it is only
            // changed through these buttons. For example, with a max of 5 and an amount of 5, only
            // "less" stays clickable.
            moreButton.interactable = state.amount < Config.maxOfferAmount;
            lessButton.interactable = state.amount > 1;
        }

        void MoreClicked()
        {
            // This changes the shared offer state itself. The good, price and fuel totals, the
            // timer and the accept check are all recomputed from the new amount.
            state.amount++;
            SetUpSlots();
            SetUpTexts();
            Update();
        }

        void LessClicked()
        {
            state.amount--;
            SetUpSlots();
            SetUpTexts();
            Update();
        }

        string GetButtonTooltipDesc() => GetText("GameUI_TradeRoutesPopup_AcceptButtonTooltip_Desc", GetOfferBlockedReasons());

        /// <summary>
        /// Joins the reasons that apply in a fixed order: route limit, then goods, then fuel,
        /// separated by ", ". For example, missing goods and missing fuel give "NoGoods,
        /// NoProvisions" texts. If nothing applies, the result is empty.
        /// </summary>
        string GetOfferBlockedReasons()
        {
            var reasons = new System.Text.StringBuilder();
            if (TradeRoutesService.HasReachedLimit())
            {
                reasons.Append(GetText("GameUI_TradeRoutesPopup_AcceptButtonTooltip_Full"));
            }
            if (!TradeRoutesService.HaveEnoughGoodsFor(state))
            {
                if (reasons.Length > 0) reasons.Append(", ");
                reasons.Append(GetText("GameUI_TradeRoutesPopup_AcceptButtonTooltip_NoGoods"));
            }
            if (!TradeRoutesService.HaveEnoughFuelFor(state))
            {
                if (reasons.Length > 0) reasons.Append(", ");
                reasons.Append(GetText("GameUI_TradeRoutesPopup_AcceptButtonTooltip_NoProvisions"));
            }
            return reasons.ToString();
        }

        #region Editor

        /// <summary>
        /// Finds the serialized references by child path under this object. The content roots are
        /// found by name, and the slots, texts and button are found under MainContent.
        /// </summary>
        void EditorSetUp()
        {
            EnsureComponent(mainContent, out mainContent, "MainContent");
            EnsureComponent(acceptedContent, out acceptedContent, "AcceptedContent");
            this.EnsureComponent(good, out good, "MainContent/Good");
            this.EnsureComponent(price, out price, "MainContent/Price");
            this.EnsureComponent(fuel, out fuel, "MainContent/Fuel");
            this.EnsureComponent(timeText, out timeText, "MainContent/TravelTime");
            this.EnsureComponent(button, out button, "MainContent/Button");
            this.EnsureComponent(buttonTrigger, out buttonTrigger, "MainContent/Button");
        }

        #endregion
    }
}
