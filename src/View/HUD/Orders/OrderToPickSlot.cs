/*
 * Shows an order that has started but hasn't been picked. Clicking it publishes its state on
 * OrderPickPopupRequested. While a different order is being picked, the button is disabled and the
 * header shows the locked text.
 */
using Rendania.Model.Orders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders {
public class OrderToPickSlot : GameMB {
	[SerializeField] Image toPickBG;
	[SerializeField] Button pickButton;
	[SerializeField] TMP_Text header;

	OrderState state;

	void Start() {
		pickButton.AddCallback(OnClick);
	}

	public void Show(OrderState state) {
		this.state = state;

		SetAsSeen();
		SetUpBG();
		SetActive(true);
		Update();
	}

	void SetUpBG() {
		toPickBG.sprite = Settings.GetOrderTier(state.tierModel).toPickBG;
	}

	void OnClick() => GameBlackboardService.OrderPickPopupRequested.OnNext(state);

	void Update() {
		UpdatePicking(IsLocked());
	}

	void UpdatePicking(bool locked) {
		pickButton.interactable = !locked;
		header.text = GetText(locked ? "GameUI_Orders_PickHeader_Locked" : "GameUI_Orders_PickHeader");
	}

	/// <summary>
	/// Unlocked when nothing is being picked or when this slot's own state is the one being picked.
	/// </summary>
	bool IsLocked() {
		var current = OrdersService.GetCurrentlyPickedOrder();

		return current != null && current != state;
	}

	void SetAsSeen() {
		state.seen = true;
	}

	void EditorSetUp() {
		EnsureComponent(toPickBG, out toPickBG, "BG");
		EnsureComponent(pickButton, out pickButton, "PickButton");
		EnsureComponent(header, out header, "PickHeader");
	}
}
}
