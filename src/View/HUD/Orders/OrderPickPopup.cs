/*
 * Handles requests to choose among an order's possible picks. It listens to the blackboard's pick
 * requests: with more than one pick it opens a popup with one slot per pick, and with exactly one
 * it picks automatically without showing anything. Choosing a slot reports the pick to
 * OrdersService and hides the popup, and every Hide publishes a closed event on the blackboard.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
 using Rendania.Model.Orders;
using Rendania.View.Popups;
using MB;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders
{
    public class OrderPickPopup : Popup
    {
        [Header("SETTINGS")]
        [SerializeField] float defaultDialogueRight = 175f;
        [SerializeField] float withPollDialogueRight = 350f;
        
        [SerializeField] Button hideButton;
        [SerializeField] RectTransform dialogueRect; 
        [SerializeField] SimpleHorizontalResizer resizer;
        [SerializeField] OrdersPollPanel pollPanel;
        [SerializeField] List<OrderPickSlot> slots;

        OrderState order;

        protected override void Start()
        {
            base.Start();
            StartButtons();
            // Subscribing in Start, with AddTo(this), keeps both listeners alive for the popup's
            // lifetime.
            PrepareToShow();
        }

        void StartButtons()
        {
            hideButton.OnClickAsObservable().Subscribe(Hide).AddTo(this);
        }

        public void PrepareToShow()
        {
            // Requests whose order has no picks match neither filter, so nothing happens for them.
            GameBlackboardService.OrderPickPopupRequested
                .Where(state => OrdersService.GetPicksFor(state).Count > 1)
                .Subscribe(Show)
                .AddTo(this);

            // A single pick skips the popup, so no closed event is published either.
            GameBlackboardService.OrderPickPopupRequested
                .Where(state => OrdersService.GetPicksFor(state).Count == 1)
                .Subscribe(PickFirst)
                .AddTo(this);
        }

        void Show(OrderState order)
        {
            this.order = order;
            SetUpSlots();
            SetUpPollPanel();
            AnimateShow();
        }

        void SetUpPollPanel()
        {
            pollPanel.SetUp();
            // The dialogue is moved by the poll panel's visibility, which SetUp decides just
            // before this line.
            dialogueRect.SetRight(
                pollPanel.ActiveSelf
                    ? withPollDialogueRight
                    : defaultDialogueRight
            );
        }

        void SetUpSlots()
        {
            var picks = OrdersService.GetPicksFor(order);
            var i = 0;

            foreach (var pick in picks)
                GetOrCreate(slots, i)
                    .SetUp(pick, i++, OnPicked);

            // The container is resized for the number of picks shown, before the leftover slots
            // are hidden.
            resizer.Resize(i);
            HideRest(slots, i);
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        /// <summary>
        /// The pick is reported before Hide, so the service sees it before the closed event goes
        /// out.
        /// </summary>
        void OnPicked(OrderPickState pick)
        {
            OrdersService.OrderPicked(order, pick);
            Hide();
        }

        void PickFirst(OrderState order)
        {
            // Takes the first element of the order's own picks list.
            OrdersService.OrderPicked(order, order.picks.First());
        }

        public override void Hide()
        {
            base.Hide();
            // Every Hide publishes the closed event, whether it came from the hide button or from
            // a pick.
            GameBlackboardService.OrderPickPopupClosed.OnNext(Unit.Default);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent("Content/PollPanel", out pollPanel);
            this.EnsureComponent("Content/HideButton", out hideButton);
            this.EnsureComponent("Content/Dialogue", out dialogueRect);
            this.EnsureComponent("Content", out resizer);
            // Slots are collected without a child path, unlike the other references.
            this.EnsureArray( out slots);
        }
    }
}
