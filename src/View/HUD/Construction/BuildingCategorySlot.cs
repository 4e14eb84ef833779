/*
 * Shows one building category as a HUD button and tracks whether that category's buildings list is
 * open. SetUp stores the category and a click callback, sets the icon, and enables the button only
 * while at least one building of the category passes the shop filter. Blackboard events are
 * filtered to this slot's category. An opened list fades the highlight out and disables the
 * tooltip, and a closed list re-enables it. An unlocked building of the category fades the
 * highlight in.
 */
using System;
using System.Linq;
using DG.Tweening;
using Rendania.Buildings;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Construction {

public class BuildingCategorySlot : GameMB, ISlot {

	[Header("Refs"), SerializeField]
	private Button button;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image highlight;
	[SerializeField]
	private SimpleTooltipRemoteTrigger tooltipTrigger;

	private BuildingCategoryModel model;
	/// <summary>
	/// Callback from the owning panel, invoked with this slot on every button click, so SetUp must
	/// run before the first click.
	/// </summary>
	private Action<BuildingCategorySlot> onClick;

	private void Start() {
		StartButtons();
		StartTooltipTrigger();
		PrepareForEvents();
	}

	private void PrepareForEvents() {
		GameBlackboardService.BuildingsCategoryShown
			.Where(IsCategory)
			.Subscribe(_ => OnCategoryShown())
			.AddTo(this);
		GameBlackboardService.BuildingsCategoryHidden
			.Where(IsCategory)
			.Subscribe(_ => OnCategoryHidden())
			.AddTo(this);
		GameContentService.OnBuildingUnlocked
			.Where(b => b.category == model)
			.Subscribe(_ => Highlight())
			.AddTo(this);
	}

	private void StartTooltipTrigger() {
		tooltipTrigger.SetUp(GetTooltipText);
	}

	private void StartButtons() {
		button.onClick.AddListener(OnClick);
	}

	public void SetUp(BuildingCategoryModel model, Action<BuildingCategorySlot> onClick) {
		this.onClick = onClick;
		this.model = model;
		SetUpCategory(model);
		// Runs after model is assigned, because the building filter compares each building's
		// category against it.
		CheckForBuildings();
	}

	private void SetUpCategory(BuildingCategoryModel model) {
		icon.sprite = model.icon;
	}

	public void OnClick() {
		onClick(this);
	}

	private void CheckForBuildings() {
		button.interactable = ShouldBeActive();
	}

	private string GetTooltipText() {
		return model.displayName.GetText();
	}

	public void Highlight() {
		highlight.SetActive(true);
		highlight.DOFade(1, 0.2f);
	}

	private void Unhighlight() {
		// An inactive highlight is already hidden, so no fade or deactivation is scheduled.
		if (!highlight.IsActive()) {
			return;
		}

		// Fades alpha to 0 over 0.2 seconds and only then deactivates the highlight, so the fade
		// stays visible.
		highlight
			.DOFade(0, 0.2f)
			.OnComplete(() => highlight.SetActive(false));
	}

	private bool ShouldBeActive() {
		return GameContentService.Buildings.Value
			.Any(ShouldShow);
	}

	private bool ShouldShow(BuildingModel building) {
		return IsCategory(building.category) && ConstructionService.ShouldShowInShop(building);
	}

	private bool IsCategory(BuildingCategoryModel model) {
		return model == this.model;
	}

	private void OnCategoryHidden() {
		tooltipTrigger.enabled = true;
	}

	private void OnCategoryShown() {
		Unhighlight();
		tooltipTrigger.enabled = false;
	}

	public BuildingCategoryModel GetModel() {
		return model;
	}

	public void EditorSetUp() {
		this.EnsureComponent(button, out button, "Image");
		this.EnsureComponent(icon, out icon, "Image");
		this.EnsureComponent(highlight, out highlight, "Highlight");
		this.EnsureComponent(tooltipTrigger, out tooltipTrigger, "Image/Frame");
		highlight.SetActive(false);
		highlight.SetAlpha(0);
	}

}

}
