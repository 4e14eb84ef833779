/*
 * Keeps the on-screen list of tracked orders in sync with OrdersService. Once the game is ready,
 * it subscribes to order, popup and blocking events and builds the slots one frame later. Each
 * rebuild fills one slot per tracked order and hides the container when there are none. It also
 * broadcasts the slot count and moves the HUD below the event and seal HUDs.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.Orders;
using Rendania.Services;
using Rendania.View.Collections;
using Rendania.View.HUD.Goals;
using Rendania.View.HUD.Orders;
using Rendania.View.Utils;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Orders {
public class OrdersHUD : GameMB {
	[SerializeField] GameObject hudContent;
	[SerializeField] List<OrderHUDSlot> slots;
	[Header("Manual Refs"), SerializeField] float basePosition;
	[SerializeField] EventGoalsHUD eventsHUD;
	[SerializeField] SealsOrdersHUD sealsHUD;

	void Start() {
		CallWhenGameReady(SetUp);
	}

	void SetUp() {
		PrepareForOrders();
		UpdateSlotsAsync().Forget();
	}

	/// <summary>
	/// Yields one frame, bound to the destroy token, before the first build.
	/// </summary>
	async UniTaskVoid UpdateSlotsAsync() {
		await Tasks.Yield(GetDestroyToken());

		UpdateSlots();
	}

	void PrepareForOrders() {
		OrdersService.OnOrderStarted.Subscribe(_ => OnOrderStarted()).AddTo(this);
		OrdersService.OnOrderCompleted.Subscribe(_ => UpdateSlots()).AddTo(this);
		OrdersService.OnOrderFailed.Subscribe(_ => UpdateSlots()).AddTo(this);
		OrdersService.OnOrderTrackingChanged.Subscribe(_ => UpdateSlots()).AddTo(this);
		GameBlackboardService.OrdersPopupClosed.Subscribe(_ => UpdateSlots()).AddTo(this);
		// A blocked flag hides this whole object, and unblocking shows it again.
		GameBlackboardService.OnOrdersBlocked.Subscribe(b => SetActive(!b)).AddTo(this);
		// External-order and kit events wait one frame before re-reading the other HUDs' heights.
		GameBlackboardService.OnExternalOrderStarted.DelayFrame(1).Subscribe(_ => UpdatePosition()).AddTo(this);
		GameBlackboardService.OnExternalOrderCompleted.DelayFrame(1).Subscribe(_ => UpdatePosition()).AddTo(this);
		GameBlackboardService.OnExternalOrderTrackingChanged.DelayFrame(1).Subscribe(_ => UpdatePosition()).AddTo(this);
		GameSealService.OnKitCompleted.DelayFrame(1).Subscribe(_ => UpdatePosition()).AddTo(this);
	}

	void OnOrderStarted() {
		PlayNewOrderSound();
		UpdateSlots();
	}

	void UpdateSlots() {
		SetUpSlots(OrdersService.Orders);
		UpdatePosition();
	}

	void SetUpSlots(List<OrderState> orders) {
		var i = 0;
		foreach ( var order in orders ) {
			if ( !ShouldBeTracked(order) ) {
				continue;
			}

			// RebuildLayout is passed into each slot so the slot can trigger a relayout itself.
			GetOrCreate(slots, i++).SetUp(order, Settings.GetOrder(order.model), RebuildLayout);
		}

		HideRest(slots, i);
		hudContent.SetActive(i > 0);

		// Listeners receive the number of visible slots, for example 3 when three orders pass the
		// filter.
		DispatchRebuildEvent(i);

		RebuildLayout();
	}

	/// <summary>
	/// With basePosition 20, an event HUD height of 100 and a seal HUD height of 50, the anchored Y
	/// becomes -170.
	/// </summary>
	void UpdatePosition() =>
		RectTransform.SetAnchoredY(-basePosition - eventsHUD.GetHeight() - sealsHUD.GetHeight());

	void RebuildLayout() => slots.RebuildLayout(0f);

	/// <summary>
	/// All five flags must hold, so a started order that is unpicked, untracked, unseen or
	/// completed gets no slot.
	/// </summary>
	bool ShouldBeTracked(OrderState order) =>
		order.picked && order.started && !order.completed && order.tracked && order.seen;

	void PlayNewOrderSound() => SoundsManager.PlaySoundEffect(Sounds.OrderStarted);

	void DispatchRebuildEvent(int activeSlots) {
		BlackboardService.OnOrdersHUDRebuild.OnNext(activeSlots);
	}

	void EditorSetUp() {
		EnsureComponent(hudContent, out hudContent, "HUD");
		EnsureArray(slots, out slots);
	}
}
}
