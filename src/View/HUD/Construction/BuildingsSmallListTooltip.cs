/*
 * Lists one category's buildings in a grid, following the same show and hide flow as the full
 * list. Show stores the category, registers with the back service on the first open, fills slots
 * from matching shop buildings, publishes a shown event and activates. Hide reverses this. Before
 * rebuilding the grid it picks the row count from the number of filled slots. BuildingsPanel opens
 * this tooltip and reads GetShownModel to decide whether a click closes it.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Construction {
public class BuildingsSmallListTooltip : GameMB, IBackable, ITooltip {

	[SerializeField]
	private GridLayout layout;
	[SerializeField]
	private List<BuildingSlot> slots;

	/// <summary>
	/// Grid amount used once the slot count exceeds six times defaultLayoutRows.
	/// </summary>
	[Header("Settings"), SerializeField]
	private int wideLayoutRows = 24;
	[SerializeField]
	private int defaultLayoutRows = 8;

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
		int slotsIndex = 0;
		foreach (BuildingModel building in GameContentService.Buildings.Value) {
			if (!ShouldShow(building)) {
				continue;
			}

			GetOrCreate(slots, slotsIndex++).SetUp(building, onSlotClicked);
		}

		HideRest(slots, slotsIndex);
		RebuildLayout(slotsIndex);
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

	private void RebuildLayout(int amount) {
		// With the defaults the threshold is 8 * 6 = 48: 50 buildings set 24 rows, while 30
		// buildings keep 8.
		layout.SetAmount(amount > defaultLayoutRows * 6 ? wideLayoutRows : defaultLayoutRows);
		layout.Rebuild(slots);
	}

	public BuildingCategoryModel GetShownModel() {
		// Returns null while hidden, so callers comparing it against a category find no match.
		if (!isShown) {
			return null;
		}

		return model;
	}

	public void EditorSetUp() {
		this.EnsureComponent(layout, out layout, "Content");
		this.EnsureArray(slots, out slots);
		Switch(false);
	}

}

}
