/*
 * Lists the tracked orders of the first uncompleted kit of the first seal, only in sealed biomes.
 * Outside one, the HUD deactivates at setup and never subscribes. Inside one, starting, cancelling
 * or tracking an order and completing a kit each rebuild the slots. GetHeight reports the space
 * the panel takes so other layout code can stack beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Orders;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Orders
{
    public class SealsOrdersHUD : GameMB
    {
        [SerializeField] private List<OrderHUDSlot> slots;
        [Header("Settings")]
        [SerializeField] private float baseHeightOffset;

        void Start() => CallWhenGameReady(SetUp);

        void SetUp()
        {
            // This check runs once, so a biome that is not sealed leaves the HUD off for the rest
            // of the game.
            if (!GameSealService.IsSealedBiome())
            {
                Deactivate();
                return;
            }
            
            PrepareForOrders();
            UpdateSlots();
        }

        void PrepareForOrders()
        {
            GameBlackboardService.OnExternalOrderStarted.Subscribe(_ => UpdateSlots()).AddTo(this);
            GameBlackboardService.OnExternalOrderCanceled.Subscribe(_ => UpdateSlots()).AddTo(this);
            GameSealService.OnKitCompleted.Subscribe(_ => UpdateSlots()).AddTo(this);
            GameBlackboardService.OnExternalOrderTrackingChanged.Subscribe(_ => UpdateSlots()).AddTo(this);
        }

        void UpdateSlots()
        {
            if (!ShouldBeActive())
            {
                Deactivate();
                return;
            }

            SetUpSlots();
            Activate();
        }

        bool ShouldBeActive() =>
            BuildingsService.Seals.Count > 0
            && !GameSealService.IsSealCompleted()
            && AnyOrderTracked(BuildingsService.Seals.Values.First());

        bool AnyOrderTracked(Seal seal) =>
            seal.GetFirstUncompletedKit().orders.Any(o => o.tracked);

        void SetUpSlots()
        {
            int used = 0;

            // Untracked orders are skipped and HideRest covers leftover slots, so slot count
            // matches tracked orders; RebuildLayout is handed to each slot as a callback.
            foreach (var order in BuildingsService.Seals.Values.First().GetFirstUncompletedKit().orders)
            {
                if (!order.tracked) continue;

                this.GetOrCreate(slots, used++).SetUp(order, Settings.GetOrder(order.model), RebuildLayout);
            }

            this.HideRest(slots, used);
            RebuildLayout();
        }

        void RebuildLayout()
        {
            slots.RebuildLayout(0f);
        }

        public float GetHeight() => !ActiveInHierarchy
            ? 0
            : baseHeightOffset + slots.Sum(s => s.ActiveSelf ? s.GetRectSize().y : 0);

        void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
        }
    }
}
