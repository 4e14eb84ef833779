/*
 * Lists the buildings of one category as slots and tracks whether the list is open. Show stores
 * the category, registers with the back service only on the first open, refills the slots, and
 * publishes a shown event before activating. Hide undoes these steps and publishes a hidden event.
 * It is reached from a mode change, an input cancel, Back or ForceHide.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Construction {
public class BuildingsListTooltip : GameMB, IBackable, ITooltip {

	[SerializeField]
	private List<BuildingSlot> slots;

	private BuildingCategoryModel model;
	private Action<BuildingModel> onSlotClicked;
	private bool isShown;

	private void Start() {
		PrepareForEvents();
	}

	private void PrepareForEvents() {
		ModeService.OnModeChange
			.Subscribe(_ => Hide())
			.AddTo(this);
	}

	public void SetUp(Action<BuildingModel> onSlotClicked) {
		this.onSlotClicked = onSlotClicked;
	}

	private void SetUpBuildingsSlots() {
		// Counts the filled slots; HideRest receives this count, so slots past the last matching
		// building are hidden.
		int slotsIndex = 0;
		foreach (BuildingModel building in GameContentService.Buildings.Value) {
			if (!ShouldShow(building)) {
				continue;
			}

			GetOrCreate(slots, slotsIndex++).SetUp(building, onSlotClicked);
		}

		HideRest(slots, slotsIndex);
	}

	private bool ShouldShow(BuildingModel building) {
		return building.category == model && ConstructionService.ShouldShowInShop(building);
	}

	public void Show(BuildingCategoryModel model) {
		this.model = model;
		Log.Info($"[Build] Show {this.model.Name}");
		if (!isShown) {
			MB.BackableService.Register(this);
		}

		isShown = true;
		SetUpBuildingsSlots();
		DispatchShowEvent();
		Switch(true);
	}

	public void Hide() {
		// This guard keeps repeated hides from unregistering twice or sending extra hidden events.
		if (!isShown) {
			return;
		}

		Log.Info($"[Build] Hide {model.Name}");
		MB.BackableService.Unregister(this);
		DispatchHideEvent();
		Switch(false);
		isShown = false;
	}

	private void Update() {
		if (MB.InputService.WasCanceled()) {
			Hide();
		}
	}

	private void DispatchShowEvent() {
		GameBlackboardService.BuildingsCategoryShown.OnNext(model);
	}

	private void DispatchHideEvent() {
		GameBlackboardService.BuildingsCategoryHidden.OnNext(model);
	}

	private void Switch(bool isOn) {
		SetActive(isOn);
	}

	public void Back() {
		Hide();
	}

	public void ForceHide() {
		Hide();
	}

	public BuildingCategoryModel GetShownModel() {
		if (!isShown) {
			return null;
		}

		return model;
	}

	public void EditorSetUp() {
		this.EnsureArray(slots, out slots);
		Switch(false);
	}

}

}
