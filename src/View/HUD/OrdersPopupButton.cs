/*
 * A HUD button that opens the orders popup on a click or, when animate is on, on the orders input.
 * Start wires the click, animator, tooltip and orders-blocked stream at once, and subscribes to
 * order and popup events once the game is ready. The button becomes visible after any order has
 * started. With animate on, the animator's NewOrder flag follows whether any order is unseen.
 * isShown stops repeat requests until the popup reports it has closed.
 */
using System;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.Model.Orders;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.View.HUD
{
    public class OrdersPopupButton : GameMB
    {
        [SerializeField] bool animate;
        [SerializeField] Animator animator;
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        /// <summary>
        /// Set when a request is sent and cleared only by OrdersPopupClosed.
        /// </summary>
        bool isShown;

        void Start()
        {
            StartButton();
            StartAnimator();
            StartTooltip();
            PrepareForEvents();
            CallWhenGameReady(SetUp);
            SetUpUpdate(SelfUpdate, true);
        }

        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        void PrepareForEvents()
        {
            // Both this subscription and UpdateButton call SetActive, so whichever runs last
            // decides visibility.
            GameBlackboardService.OnOrdersBlocked.Subscribe(b => SetActive(!b)).AddTo(this);
        }

        void StartTooltip()
        {
            tooltipTrigger.SetUp(GetTooltipDesc);
        }

        void StartAnimator()
        {
            // With animate off, the animator is disabled, and both UpdateAnimator and the input
            // check in SelfUpdate return early.
            animator.enabled = animate;
        }

        void SetUp()
        {
            OrdersService.OnOrderStarted.Subscribe(_ => UpdateView()).AddTo(this);
            GameBlackboardService.OrdersPopupOpened.Subscribe(_ => UpdateView()).AddTo(this);
            GameBlackboardService.OrdersPopupClosed.Subscribe(_ => OnPopupClosed()).AddTo(this);
            UpdateView();
        }

        void OnPopupClosed()
        {
            isShown = false;
            UpdateView();
        }

        void UpdateView()
        {
            UpdateButton();
            UpdateAnimator();
        }

        void UpdateButton()
        {
            SetActive(OrdersService.WasAnyOrderStarted());
        }

        void UpdateAnimator()
        {
            if (!animate)
                return;

            animator.SetBool("NewOrder", OrdersService.IsAnyOrderUnseen());
        }

        void ShowPopup()
        {
            if (isShown)
                return;

            isShown = true;
            // Sends true on the request stream, where SimpleOrdersPopupButton sends false.
            GameBlackboardService.OrdersPopupRequested.OnNext(true);
        }
        
        void SelfUpdate()
        {
            if(!animate)
                return;
            
            if(InputService.WasTriggered(InputConfig.OrdersPopup))
                ShowPopup();
        }

        string GetTooltipDesc()
        {
            return GetText("GameUI_Orders") + InputService.GetOptionalControlDisplayString(InputConfig.OrdersPopup);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(animator, out animator);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
