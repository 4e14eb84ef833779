/*
 * A popup that lists trade towns, their offers, the current storage and the active routes. It
 * opens on a blackboard request and fills every section. After that, it rebuilds parts when a
 * route is collected, an offer is accepted or extended, or the season changes, but only while its
 * content is active. Storage is refreshed on a 0.2-second slow update. Each slot list is filled by
 * index with GetOrCreate, and HideRest is then called with the count used. Two toggles write
 * player prefs: one filters offers down to acceptable ones, the other enables auto-collect. Hiding
 * publishes a closed event on the blackboard.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.View.Popups;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class TradeRoutesPopup : Popup
    {
        [SerializeField] Button hideButton;
        [SerializeField] ToggleButton autoCollectToggle;
        [SerializeField] ToggleButton onlyAvailableToggle;
        [SerializeField] TMP_Text activeRoutesHeader;
        [SerializeField] List<TradeTownSlot> townsSlots;
        [SerializeField] List<TradeTownHeaderSlot> townHeaderSlots;
        [SerializeField] List<TownOfferSlot> offersSlots;
        [SerializeField] List<ActiveRouteSlot> activeSlots;
        [SerializeField] List<GoodSlot> storageSlots;

        protected override float SlowUpdateInterval => 0.2f;

        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareForEvents();
            SetUpSlowUpdate(SlowUpdate, true);
        }

        void StartButtons()
        {
            hideButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(this);
        }

        void PrepareForEvents()
        {
            GameMB.GameBlackboardService.TradeRoutesPopupRequested.Subscribe(Show).AddTo(this);
            // Reacts only when routes become blocked (true) while the popup is open. Unblocking is
            // ignored.
            GameMB.GameBlackboardService.OnRoutesBlocked.Where(blocked => blocked && GetMainParent().activeInHierarchy).Subscribe(_ => Hide()).AddTo(this);
            GameMB.TradeRoutesService.OnRouteCollected.WhenActive(GetMainParent()).Subscribe(OnRouteCollected).AddTo(this);
            GameMB.TradeRoutesService.OnOfferAccepted.WhenActive(GetMainParent()).Subscribe(OnOfferAccepted).AddTo(this);
            GameMB.TradeRoutesService.OnOfferExtended.WhenActive(GetMainParent()).Subscribe(OnOfferExtended).AddTo(this);
            // DelayFrame(1) makes the offer rebuild run one frame after the season-change
            // notification, not inside it.
            GameMB.CalendarService.OnSeasonChanged.WhenActive(GetMainParent()).DelayFrame(1).Subscribe(OnNewSeasson).AddTo(this);
        }

        void Show(bool playShowAnim)
        {
            SetUpTexts();
            SetUpTowns();
            SetUpStorage();
            SetUpActiveRoutes();
            SetUpOnlyAvailableToggle();
            SetUpAutoCollectToggle();
            SetUpOffers();
            AnimateShow(playShowAnim);
        }

        void SetUpTowns()
        {
            var i = 0;
            foreach (var town in GameMB.StateService.Trade.tradeTowns)
            {
                this.GetOrCreate(townsSlots, i++).SetUp(town);
            }
            this.HideRest(townsSlots, i);
        }

        /// <summary>
        /// Two counters run across all towns: j counts town headers and i counts offers. A town
        /// with no offers left after filtering gets no header. For example, towns with 2, 0 and 3
        /// offers use 2 headers and 5 offer slots, and the remaining slots are hidden.
        /// </summary>
        void SetUpOffers()
        {
            var i = 0;
            var j = 0;
            foreach (var town in GameMB.StateService.Trade.tradeTowns)
            {
                var offers = GetOffersFor(town);
                // Count() runs the filter once here, and the foreach below runs it again.
                if (offers.Count() == 0) continue;
                this.GetOrCreate(townHeaderSlots, j++).SetUp(town);
                foreach (var offer in offers)
                {
                    this.GetOrCreate(offersSlots, i++).SetUp(offer);
                }
            }
            this.HideRest(townHeaderSlots, j);
            this.HideRest(offersSlots, i);
        }

        IEnumerable<TownOfferState> GetOffersFor(TradeTownState town)
        {
            if (!GameMB.StateService.Prefs.onlyAvailableTradeRoutes) return town.offers;
            return GetOnlyAvailable(town.offers);
        }

        IEnumerable<TownOfferState> GetOnlyAvailable(List<TownOfferState> offers)
        {
            // An offer is kept if it can be accepted at some amount, not necessarily at the amount
            // currently set on it.
            return offers.Where(GameMB.TradeRoutesService.CanAcceptAnyAmount);
        }

        void SetUpStorage()
        {
            var storage = GameMB.StorageService.GetStorage();
            var i = 0;
            foreach (var pair in storage.Goods.goods)
            {
                // Entries with zero or negative amounts are skipped. The shown amount comes from
                // GetAmount, not from pair.Value.
                if (pair.Value <= 0) continue;
                this.GetOrCreate(storageSlots, i++).SetUp(new Model.Good(pair.Key, storage.GetAmount(pair.Key)));
            }
            this.HideRest(storageSlots, i);
        }

        /// <summary>
        /// For each route, slots that are still animating are skipped, and the route goes to the
        /// next free slot. The inner loop caps the skipping at 100 slots per route. For example, if
        /// slots 0 and 1 are animating, the first route takes slot 2 and the next route starts
        /// looking at slot 3.
        /// </summary>
        void SetUpActiveRoutes()
        {
            var i = 0;
            foreach (var route in GameMB.StateService.Trade.routes)
            {
                for (var j = 0; j < 100; j++)
                {
                    var slot = this.GetOrCreate(activeSlots, i++);
                    if (slot.IsAnimating) continue;
                    slot.SetUp(route);
                    break;
                }
            }

            // Leftover slots are hidden, except ones still animating, which are left as they are.
            for (; i < activeSlots.Count; i++)
            {
                if (activeSlots[i].IsAnimating) continue;
                activeSlots[i].SetActive(false);
            }
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        void SlowUpdate()
        {
            SetUpStorage();
        }

        void OnRouteCollected()
        {
            SetUpOffers();
            SetUpActiveRoutes();
            SetUpTexts();
        }

        void OnOfferAccepted()
        {
            SetUpOffers();
            SetUpActiveRoutes();
            SetUpTexts();
        }

        void OnNewSeasson()
        {
            SetUpOffers();
        }

        void OnOfferExtended()
        {
            SetUpOffers();
        }

        void SetUpOnlyAvailableToggle()
        {
            onlyAvailableToggle.SetUp(
                GameMB.StateService.Prefs.onlyAvailableTradeRoutes,
                OnOnlyAvailableClicked
                );
        }

        void SetUpAutoCollectToggle()
        {
            autoCollectToggle.SetUp(
                GameMB.StateService.Prefs.autoCollectTradeRoutes,
                OnAutoCollectClicked
                );
        }

        void OnAutoCollectClicked(bool isOn)
        {
            GameMB.StateService.Prefs.autoCollectTradeRoutes = isOn;
            // The pref is saved first, then TryToCollect is called on every active-route slot,
            // including hidden ones.
            foreach (var slot in activeSlots)
            {
                slot.TryToCollect();
            }
        }

        void OnOnlyAvailableClicked(bool isOn)
        {
            GameMB.StateService.Prefs.onlyAvailableTradeRoutes = isOn;
            SetUpOffers();
        }

        void SetUpTexts()
        {
            // The header shows the number of active routes against the amount returned by
            // EffectsService.GetTradeRoutesAmount.
            activeRoutesHeader.text = GetText("GameUI_TradeRoutesPopup_ActiveRoutesHeader",
                GameMB.StateService.Trade.routes.Count,
                GameMB.EffectsService.GetTradeRoutesAmount()
                );
        }

        public override void Hide()
        {
            // The closed event is published before the base hide runs.
            DispatchHideEvent();
            base.Hide();
        }

        void DispatchHideEvent()
        {
            GameMB.GameBlackboardService.TradeRoutesPopupClosed.OnNext(Unit.Default);
        }

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
            this.EnsureComponent(activeRoutesHeader, out activeRoutesHeader, "Content/ActiveRoutesPanel/Header/Text");
            this.EnsureComponent(autoCollectToggle, out autoCollectToggle, "Content/ActiveRoutesPanel/AutoCollect/Toggle");
            this.EnsureComponent(onlyAvailableToggle, out onlyAvailableToggle, "Content/OffersPanel/OnlyAvailable/Toggle");
            this.EnsureArray(offersSlots, out offersSlots);
            this.EnsureArray(activeSlots, out activeSlots);
            this.EnsureArray(townsSlots, out townsSlots);
            this.EnsureArray(townHeaderSlots, out townHeaderSlots);
            this.EnsureArray(storageSlots, out storageSlots, "Content/StoragePanel");
            // Starts with every offer slot hidden; SetUpOffers turns on the ones it needs.
            this.HideRest(offersSlots, 0);
        }

        #endregion
    }
}
