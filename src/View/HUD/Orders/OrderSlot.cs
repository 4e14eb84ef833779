/*
 * Shows one order in the orders popup by switching among five child views: locked, active,
 * completed, failed and to-pick. Each Show* method shows one of them and hides the other four.
 * SetUpContent picks the view from the order state. Service events for this exact state (matched
 * by reference) switch the view directly, and any completion re-evaluates it. Particle emission is
 * turned off while the pick popup or the wiki popup is open and back on when it closes.
 */
using System.Linq;
using Rendania.Model.Orders;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Orders {
public class OrderSlot : GameMB, ISlot {
	[SerializeField] OrderLockedSlot locked;
	[SerializeField] OrderActiveSlot active;
	[SerializeField] OrderCompletedSlot completed;
	[SerializeField] OrderCompletedSlot failed;
	[SerializeField] OrderToPickSlot toPick;
	[SerializeField] ParticleSystem[] particles;

	OrderState state;
	bool       particlesLocked;

	void Start() {
		OrdersService.OnOrderCompleted.WhenActive(this).Subscribe(_ => SetUpContent()).AddTo(this);
		// The two OnOrderStarted filters split on picked, so a started order lands in either the
		// active or the to-pick view.
		OrdersService.OnOrderStarted
			.Where(o => o == state && o.picked)
			.Subscribe(_ => ShowAsActive()).AddTo(this);
		OrdersService.OnOrderStarted
			.Where(o => o == state && !o.picked)
			.Subscribe(_ => ShowAsNotPicked()).AddTo(this);
		OrdersService.OnOrderFailed
			.Where(o => o == state)
			.Subscribe(_ => ShowAsFailed()).AddTo(this);
		GameBlackboardService.OrderPickPopupRequested.WhenActive(this).Subscribe(_ => HideParticles())
			.AddTo(this);
		GameBlackboardService.OrderPickPopupClosed.WhenActive(this).Subscribe(_ => RestoreParticles())
			.AddTo(this);
		BlackboardService.WikiPopupShown.WhenActive(this).Subscribe(_ => HideParticles()).AddTo(this);
		BlackboardService.WikiPopupClosed.WhenActive(this).Subscribe(_ => RestoreParticles()).AddTo(this);
	}

	public void SetUp(OrderState state) {
		this.state = state;

		SetUpContent();
		SetActive(true);
	}

	/// <summary>
	/// Checks run in priority order. A started, unpicked order shows as to-pick even if isFailed or
	/// completed is set. Failed is checked before completed.
	/// </summary>
	void SetUpContent() {
		if ( IsToPick() ) {
			ShowAsNotPicked();

			return;
		}

		if ( IsFailed() ) {
			ShowAsFailed();

			return;
		}

		if ( IsCompleted() ) {
			ShowAsCompleted();

			return;
		}

		// Started-but-unpicked orders have already returned above, so reaching locked means the
		// order hasn't started.
		if ( !IsActive() ) {
			ShowAsLocked();
		}
		else {
			ShowAsActive();
		}
	}

	void ShowAsLocked() {
		locked.Show(state, GetModel());

		active.SetActive(false);
		completed.SetActive(false);
		failed.SetActive(false);
		toPick.SetActive(false);
	}

	void ShowAsActive() {
		locked.SetActive(false);

		active.Show(state, GetModel());

		completed.SetActive(false);
		failed.SetActive(false);
		toPick.SetActive(false);
	}

	void ShowAsCompleted() {
		locked.SetActive(false);
		active.SetActive(false);

		completed.Show(state, GetModel());

		failed.SetActive(false);
		toPick.SetActive(false);
	}

	void ShowAsNotPicked() {
		locked.SetActive(false);
		active.SetActive(false);
		completed.SetActive(false);
		failed.SetActive(false);

		// The to-pick view is the only one shown without a model.
		toPick.Show(state);
	}

	void ShowAsFailed() {
		locked.SetActive(false);
		active.SetActive(false);
		completed.SetActive(false);

		failed.Show(state, GetModel());

		toPick.SetActive(false);
	}

	bool IsCompleted() => state.completed;

	bool IsFailed() => state.isFailed;

	bool IsToPick() => state.started && !state.picked;

	bool IsActive() => state.started && state.picked;

	/// <summary>
	/// A state whose model IsNone yields null rather than a settings lookup, and the views receive
	/// that null.
	/// </summary>
	OrderModel GetModel() {
		return state.model.IsNone() ? null : Settings.GetOrder(state.model);
	}

	void HideParticles() {
		foreach ( var particle in particles ) {
			particle.SetEmissionEnabled(false);
		}
	}

	void RestoreParticles() {
		foreach ( var particle in particles ) {
			particle.SetEmissionEnabled(true);
		}
	}

	void EditorSetUp() {
		EnsureComponent(locked, out locked, "LockedContent");
		EnsureComponent(active, out active, "ActiveContent");
		EnsureComponent(completed, out completed, "CompletedContent");
		EnsureComponent(failed, out failed, "FailedContent");
		EnsureComponent(toPick, out toPick, "ToPickContent");

		EnsureArray(particles, out particles);
	}
}
}
