/*
 * Drives the construction HUD: it fills category slots from settings, toggles the category
 * buildings tooltip and runs the active placement request. A chosen building goes through
 * OnBuildingClicked, which replaces currentRequest, starts construction mode and shows its text.
 * The choice can come from a tooltip slot, a blackboard request or a shortcut. SelfUpdate then
 * updates that request each frame. When placing finishes, the request either restarts for the same
 * building or is dropped and construction completes. Leaving construction mode or entering fire
 * mode disposes the request.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Controller;
using UniRx;
using UnityEngine;
using Rendania.Controller.Generator;

namespace Rendania.View.HUD.Construction {

public class BuildingsPanel : GameMB {

	[SerializeField]
	private ConstructionTexts texts;
	[SerializeField]
	private HorizontalLayout categoriesLayout;
	[SerializeField]
	private RoadPlanner roadPlanner;
	[SerializeField]
	private FieldsPlanner fieldsPlanner;
	[SerializeField]
	private List<BuildingCategorySlot> categories;

	/// <summary>
	/// The placement in progress, or null; at most one exists, and each replacement disposes the
	/// previous one first.
	/// </summary>
	private IBuildingRequest currentRequest;

	private void Start() {
		CallWhenGameReady(SetUp);
		SetUpUpdate(SelfUpdate);
	}

	private void SetUp() {
		SetUpListPanel();
		SetUpCategorySlots();
		PrepareForFireMode();
		PrepareForConstructionMode();
		PrepareForCategoryRequests();
		PrepareForBuildingsUnlock();
		PrepareForConstructionEvents();
	}

	private void SetUpListPanel() {
		GetTooltip().SetUp(OnBuildingClicked);
	}

	private void SetUpCategorySlots() {
		int index = 0;
		foreach (BuildingCategoryModel category in MB.Settings.BuildingCategories) {
			if (!ShouldShow(category)) {
				continue;
			}

			GetOrCreate(categories, index++).SetUp(category, OnCategoryClicked);
		}

		categoriesLayout.Rebuild(categories);
		HideRest(categories, index);
	}

	/// <summary>
	/// A category appears when it is flagged for the HUD, or when it is flagged for the debug HUD
	/// while construction debug mode is on.
	/// </summary>
	private static bool ShouldShow(BuildingCategoryModel category) {
		if (category.isOnHUD) {
			return true;
		}

		if (category.isDebugOnHUD && DebugModes.Construction) {
			return true;
		}

		return false;
	}

	private void PrepareForCategoryRequests() {
		GameBlackboardService.BuildingsCategoryRequested
			.Subscribe(CategoryRequested)
			.AddTo(this);
		// Closes the open list when a building of its category is being replaced.
		GameContentService.OnBuildingReplecing
			.Where(b => b.category == GetTooltip().GetShownModel())
			.Subscribe(_ => HideCategory())
			.AddTo(this);
	}

	private void CategoryRequested(BuildingCategoryModel category) {
		OnCategoryClicked(categories.Find(c => c.GetModel() == category));
	}

	private void OnCategoryClicked(BuildingCategorySlot categorySlot) {
		// Clicking the category whose list is already open closes it instead of reopening it.
		if (GetTooltip().GetShownModel() == categorySlot.GetModel()) {
			HideCategory();
			return;
		}

		ModeService.ConstructionCategoryClicked();
		GetTooltip().Show(categorySlot.GetModel());
	}

	private void HideCategory() {
		GetTooltip()?.Hide();
	}

	private BuildingsSmallListTooltip GetTooltip() {
		return MB.TooltipsService.Get<BuildingsSmallListTooltip>();
	}

	public void OnBuildingClicked(BuildingModel model) {
		if (currentRequest != null) {
			ClearCurrent();
		}

		HideCategory();
		currentRequest = CreateRequest(model);
		currentRequest.SetUp();
		ModeService.ConstructionStarted();
		ShowBuildingView();
	}

	private IBuildingRequest CreateRequest(BuildingModel model) {
		// Roads and farm fields get requests bound to their planners. Any other model falls back
		// to the generic request, so these type checks must come before it.
		if (model is RoadModel road) {
			return new RoadRequest(road, roadPlanner, PlacingFinished);
		}

		if (model is FarmfieldModel field) {
			return new FieldRequest(field, fieldsPlanner, PlacingFinished);
		}

		return new BuildingRequest(model, PlacingFinished);
	}

	private void PlacingFinished() {
		if (ShouldRepeat()) {
			Repeat();
			return;
		}

		currentRequest = null;
		ModeService.ConstructionCompleted();
	}

	/// <summary>
	/// Repeating needs a request that can still be constructed. Repeatable models always repeat;
	/// others repeat only while the continuous construction input is held.
	/// </summary>
	private bool ShouldRepeat() {
		if (currentRequest == null) {
			return false;
		}

		if (!ConstructionService.CanConstruct(currentRequest.Model)) {
			return false;
		}

		if (!currentRequest.Model.repeatable) {
			return MB.InputService.IsTriggering(MB.InputConfig.ContinuousConstruction);
		}

		return true;
	}

	private void Repeat() {
		BuildingModel model = currentRequest.Model;
		// Cleared first so that OnBuildingClicked does not dispose the request that just finished
		// placing.
		currentRequest = null;
		OnBuildingClicked(model);
	}

	private void ShowBuildingView() {
		texts.Show(currentRequest.GetConstructionText());
	}

	private void SelfUpdate() {
		CheckForShortcuts();
		UpdateRequest();
	}

	private void UpdateRequest() {
		currentRequest?.Update();
	}

	private void CleanUp() {
		if (currentRequest == null) {
			return;
		}

		HideCategory();
		ClearCurrent();
	}

	private void ClearCurrent() {
		currentRequest?.Dispose();
		currentRequest = null;
	}

	private void PrepareForConstructionEvents() {
		GameBlackboardService.BuildingConstructionRequested
			.Subscribe(OnBuildingClicked)
			.AddTo(this);
	}

	private void PrepareForConstructionMode() {
		ModeService.BuildingConstructionMode
			.Where(isOn => !isOn)
			.Subscribe(_ => CleanUp())
			.AddTo(this);
	}

	private void PrepareForFireMode() {
		ModeService.FireMode
			.Where(isOn => isOn)
			.Subscribe(_ => OnFireModeStart())
			.AddTo(this);
		ModeService.FireMode
			.Where(isOn => !isOn)
			.Subscribe(_ => OnFireModeEnd())
			.AddTo(this);
	}

	private void OnFireModeStart() {
		ClearCurrent();
	}

	private void OnFireModeEnd() {
	}

	private void PrepareForBuildingsUnlock() {
		// Skipping the current value avoids rebuilding right after SetUp; later changes to the
		// building list rebuild the category slots.
		GameContentService.Buildings
			.SkipLatestValueOnSubscribe()
			.Subscribe(_ => SetUpCategorySlots())
			.AddTo(this);
	}

	private void CheckForShortcuts() {
		// A triggered shortcut is rejected with a failed sound during the tutorial, or when its
		// building is locked or cannot be constructed.
		BuildingModel model = MB.BuildingsShortcutsService.GetTriggeredShortcut();
		if (model == null) {
			return;
		}

		if (ShouldIgnoreBuildingShortcut(model)) {
			PlayFailedClickSound();
			return;
		}

		ClickFromShortcut(model).Forget();
		PlayRegularClickSound();
	}

	private bool ShouldIgnoreBuildingShortcut(BuildingModel model) {
		if (MB.TutorialService.IsActive()) {
			return true;
		}

		return !GameContentService.IsUnlocked(model) || !ConstructionService.CanConstruct(model);
	}

	private async UniTaskVoid ClickFromShortcut(BuildingModel model) {
		if (currentRequest != null) {
			ClearCurrent();
		}

		// The old request is disposed immediately, and the new one starts only after this yield,
		// which is tied to this object's destroy token.
		await Tasks.Yield(GetDestroyToken());
		OnBuildingClicked(model);
	}

	private void EditorSetUp() {
		this.EnsureComponent(texts, out texts, "ConstructionTexts");
		this.EnsureComponent(categoriesLayout, out categoriesLayout, "Categories");
		this.EnsureArray(categories, out categories);
	}

}

}
