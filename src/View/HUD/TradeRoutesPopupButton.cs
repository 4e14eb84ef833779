/*
 * A button for the trade routes popup that greys out when routes can't be used and explains why in
 * its tooltip. Once the game is ready, the button is hidden during any tutorial for the current
 * biome and subscribes to the events that can change its availability. Each frame the trade routes
 * input may open the popup. Each slow update refreshes the optional counters of routes to collect
 * and routes to start. isShown blocks repeat requests until TradeRoutesPopupClosed arrives.
 */
using System;
using System.Linq;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Buildings.Trade;
using Rendania.Buildings.UI;
using Rendania.Model.Orders;
using Rendania.Services;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Unit = UniRx.Unit;

namespace Rendania.View.HUD
{
    public class TradeRoutesPopupButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] bool popupAnim = true;
        
        [SerializeField] SimpleTooltipRemoteTrigger routesBlockedTooltipTrigger;

        [Header("Optional")]
        [SerializeField] TMP_Text toCollectCounter;
        [SerializeField] TMP_Text toStartCounter;
        
        /// <summary>
        /// The counters refresh at this interval of 1 rather than every frame, so the counts can
        /// lag by up to one interval.
        /// </summary>
        protected override float SlowUpdateInterval => 1;

        bool isShown;

        void Start()
        {
            StartButton();
            StartTooltipTrigger();
            CallWhenGameReady(SetUp);
            SetUpUpdate(SelfUpdate, true);
            SetUpSlowUpdate(SlowUpdate, true);
        }

        void StartTooltipTrigger()
        {
            routesBlockedTooltipTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }

        void SetUp()
        {
            PrepareForEvents();
            SetActive(!TutorialService.IsAnyTutorial(Biome));
            AdjustToRoutesStatus();
        }

        void PrepareForEvents()
        {
            GameBlackboardService.OnRoutesBlocked.Subscribe(_ => AdjustToRoutesStatus()).AddTo(this);
            GameBlackboardService.TradingPostFinished.Subscribe(_ => AdjustToRoutesStatus()).AddTo(this);
            // Removal is handled one frame later, so the trading post count is read on the next
            // frame rather than during the removal event.
            GameBlackboardService.TradingPostRemoved.DelayFrame(1).Subscribe(_ => AdjustToRoutesStatus()).AddTo(this);
            GameBlackboardService.TradeRoutesPopupClosed.Subscribe(u => isShown = false).AddTo(this);
        }

        void AdjustToRoutesStatus()
        {
            button.SetInteractable(ShouldBeInteractable(), Prefabs.UIGreyscaleMaterial);
        }

        /// <summary>
        /// All four conditions must hold: unlocked by meta perks, at least one trade town, routes
        /// not blocked by effects, and at least one trading post.
        /// </summary>
        bool ShouldBeInteractable() =>
            IsUnlockedInMeta()
            && AnyTradeTownExist()
            && !EffectsService.AreTradeRoutesBlocked()
            && BuildingsService.TradingPosts.Count >= 1;

        string GetTooltipHeader()
        {
            return GetText("GameUI_TraderPanel_TradeRoutesPanel") +
                   InputService.GetOptionalControlDisplayString(InputConfig.TradeRoutesPopup);
        }

        /// <summary>
        /// Checks the same conditions in the same order as ShouldBeInteractable and returns the
        /// text for the first one that fails. Only when all pass does it show the counts of routes
        /// to collect and routes to start.
        /// </summary>
        string GetTooltipDesc()
        {
            if (!IsUnlockedInMeta())
                return GetText("GameUI_TradeRoutesButton_LockedInMeta_Desc");

            if (!AnyTradeTownExist())
                return GetText("GameUI_TradeRoutesButton_NoTowns_Desc");

            if (EffectsService.AreTradeRoutesBlocked())
                return GetText("GameUI_TradeRoutesButton_RoutesBlockedTooltip_Desc");

            if (BuildingsService.TradingPosts.Count <= 0)
                return GetText("GameUI_TradeRoutesButton_NoTradingPostTooltip_Desc");

            return GetText("GameUI_TradeRoutesButton_Default_Desc", GetRoutesToCollect(), GetRoutesToStart());
        }


        int GetRoutesToCollect()
        {
            return TradeRoutesService.CountRoutesToCollect();
        }

        int GetRoutesToStart()
        {
            return TradeRoutesService.CountMaxRoutesToStart();
        }


        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        void ShowPopup()
        {
            if (isShown)
                return;

            isShown = true;

            GameBlackboardService.TradeRoutesPopupRequested.OnNext(popupAnim);
        }


        bool IsUnlockedInMeta() => MetaPerksService.AreTradeRoutesEnabled();

        bool AnyTradeTownExist() => StateService.Trade.tradeTowns.Count > 0;

        void SelfUpdate()
        {
            // The input opens the popup only when popupAnim is on and the button is interactable.
            // A click on the button goes to ShowPopup with no popupAnim check.
            if (popupAnim && button.interactable)
            {
                if (InputService.WasTriggered(InputConfig.TradeRoutesPopup))
                    ShowPopup();
            }
        }

        void SlowUpdate()
        {
            UpdateToCollect();
            UpdateToStart();
        }

        void UpdateToCollect()
        {
            // The counter texts are optional, so a missing one is skipped.
            if (toCollectCounter == null)
                return;

            var count = GetRoutesToCollect();
            if (count <= 0)
            {
                toCollectCounter.SetParentActive(false);
                return;
            }

            toCollectCounter.text = count.ToString();
            toCollectCounter.SetParentActive(true);
        }

        void UpdateToStart()
        {
            if (toStartCounter == null)
                return;

            var count = GetRoutesToStart();
            // Unlike the collect counter, the start counter is also hidden while the button is not
            // interactable. A count of 0 hides its parent.
            if (!button.interactable || count <= 0)
            {
                toStartCounter.SetParentActive(false);
                return;
            }

            toStartCounter.text = count.ToString();
            toStartCounter.SetParentActive(true);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(routesBlockedTooltipTrigger, out routesBlockedTooltipTrigger);
        }
    }
}
