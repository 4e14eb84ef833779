/*
 * Lists every current order as an OrderSlot. The popup opens on OrdersPopupRequested, refreshes
 * its slots when an order is picked, and hides when orders become blocked while it is shown. If
 * any order is ready to complete when it opens, a looped sound starts. The loop ends once
 * isPlayingLoop is cleared by hiding, disabling or a completion that leaves none ready, or once
 * the popup is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.View.Collections;
using Rendania.View.Popups;
using Rendania.View.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders {
public class OrdersPopup : Popup {
	[SerializeField] GridLayout layout;
	[SerializeField] Button hideButton;
	[SerializeField] List<OrderSlot> slots;

	bool isPlayingLoop;

	protected override void Start() {
		base.Start();

		StartButtons();
		PrepareToShow();
	}

	void StartButtons() {
		hideButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(this);
	}

	void PrepareToShow() {
		GameBlackboardService.OrdersPopupRequested.Subscribe(Show).AddTo(this);
		OrdersService.OnOrderPicked.Subscribe(_ => SetUpSlots()).AddTo(this);
		OrdersService.OnOrderCompleted.Subscribe(_ => OnOrderCompleted()).AddTo(this);
		GameBlackboardService.OnOrdersBlocked.Where(blocked => blocked && IsShown()).Subscribe(_ => Hide())
			.AddTo(this);
	}

	void Show(bool playShowAnim) {
		SetUpSlots();
		AnimateShow(playShowAnim);
		FireShowEvents();
		SetUpReadyToCompleteSound();
	}

	void SetUpSlots() {
		var i = 0;
		foreach ( var order in StateService.Orders.currentOrders ) {
			GetOrCreate(slots, i++).SetUp(order);
		}

		HideRest(slots, i);
		layout.Rebuild(slots);
	}

	/// <summary>
	/// The loop flag is cleared and OrdersPopupClosed is fired before the base hide; OrdersHUD
	/// rebuilds its slots on that event.
	/// </summary>
	public override void Hide() {
		isPlayingLoop = false;
		FireHideEvents();
		base.Hide();
	}

	void FireShowEvents() {
		GameBlackboardService.OrdersPopupOpened.OnNext(Unit.Default);
	}

	void FireHideEvents() {
		GameBlackboardService.OrdersPopupClosed.OnNext(Unit.Default);
	}

	protected override GameObject GetMainParent() => content.gameObject;

	/// <summary>
	/// No loop starts when nothing is ready; the flag is set before playing, so the stop condition
	/// starts out false.
	/// </summary>
	void SetUpReadyToCompleteSound() {
		if ( !OrdersService.IsAnyOrderReadyToComplete() ) {
			return;
		}

		isPlayingLoop = true;
		SoundsManager.PlayLoopedSoundEffect(Sounds.OrderReadyToComplete, ShouldStopLoopedSound);
	}

	/// <summary>
	/// This can keep or end an existing loop but never starts one, because it only changes the
	/// flag.
	/// </summary>
	void OnOrderCompleted() {
		isPlayingLoop = OrdersService.IsAnyOrderReadyToComplete();
	}

	/// <summary>
	/// Given to the looped sound as its stop condition; it is true once the popup is destroyed or
	/// the flag is cleared.
	/// </summary>
	bool ShouldStopLoopedSound() => Destroyed || !isPlayingLoop;

	void OnDisable() {
		isPlayingLoop = false;
	}

	protected override void EditorSetUp() {
		base.EditorSetUp();

		EnsureComponent(layout, out layout);
		EnsureComponent(hideButton, out hideButton, "Content/HideButton");
		EnsureArray(slots, out slots);
	}
}
}
