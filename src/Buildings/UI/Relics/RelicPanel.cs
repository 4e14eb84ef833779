/*
 * Drives the building panel for a relic. Show binds a Relic and rebuilds the progress, decision,
 * effects, rewards and storage sub-panels. Each sub-panel hides itself when the relic's model or
 * investigation state makes it irrelevant. The start button text, its tooltip and the blink
 * highlights run the same blocking checks in the same order: forced goods, workers, order, instant
 * goods, reward pick. That way all three name the same first problem. Decision changes, start,
 * cancel and the resolved event each change or react to the relic state and then rebuild the
 * sub-panels affected.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.View.HUD;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UniRx;

namespace Rendania.Buildings.UI.Relics {
public class RelicPanel : BuildingPanel {

	/// <summary>
	/// Set in Awake, so it holds the last panel to wake.
	/// </summary>
	public static RelicPanel Instance;

	[Header("Relic Refs"), SerializeField]
	RelicProgressPanel progress;

	[SerializeField]
	RelicDecisionPanel decision;

	[SerializeField]
	RelicEffectsPanel effects;

	[SerializeField]
	RelicRewardsPanel rewards;

	[SerializeField]
	Button startButton;

	[SerializeField]
	Button cancelButton;

	[SerializeField]
	GameObject decisionMarker;

	[SerializeField]
	TMPro.TMP_Text startButtonText;

	[SerializeField]
	SimpleTooltipRemoteTrigger buttonTooltipTrigger;

	[SerializeField]
	SimpleBuildingStoragePanel storagePanel;

	[SerializeField]
	UIBlink rewardsBlinkAnimator;

	[SerializeField]
	UIBlink workersBlinkAnimator;

	[SerializeField]
	UIBlink ordersBlinkAnimator;

	[SerializeField]
	UIBlink goodsBlinkAnimator;

	[SerializeField]
	List<RelicProductionSlot> productionSlots;

	/// <summary>
	/// The relic being shown. It is assigned in Show and read by every SetUp and check, so none of
	/// them may run before Show.
	/// </summary>
	Relic current;
	RelicModel Model => current.model;
	RelicState State => current.state;

	protected void Awake() => Instance = this;

	protected override void Start()
	{
		base.Start();
		StartButtons();
		StartTooltipTriggers();
		PrepareForEvents();
	}

	void StartTooltipTriggers() => buttonTooltipTrigger.SetUp(GetButtonTooltipDesc);

	void StartButtons()
	{
		startButton.onClick.AddListener(StartClicked);
		cancelButton.onClick.AddListener(CancelClicked);
	}

	/// <summary>
	/// Resolved events pass through WhenActive with the content object and are filtered to the
	/// relic now shown. AddTo ties the subscription to this component's lifetime.
	/// </summary>
	void PrepareForEvents()
	{
		GameMB.GameBlackboardService.OnRelicResolved
		      .WhenActive(GetContent())
		      .Where(r => r == current)
		      .Subscribe(OnRelicResolved)
		      .AddTo(this);
	}

	public void Show(Relic relic)
	{
		SetUpBuilding(relic);
		// Assigned before the SetUp calls below because each of them reads current. OnUpdate runs
		// last so the buttons and slots reflect the freshly built sub-panels.
		current = relic;

		SetUpEffects();
		SetUpProgress();
		SetUpRewards();
		SetUpStorage();
		SetAsSeen();
		SetUpGoodsMenu();
		OnUpdate();
	}

	/// <summary>
	/// Effects are hidden when the model lists neither effect tiers nor active effects, or once the
	/// investigation has finished.
	/// </summary>
	void SetUpEffects()
	{
		if (!HasAnyEffect() || current.IsInvestigationFinished()) {
			effects.SetActive(false);
			return;
		}

		effects.SetUp(current);
	}

	void SetUpRewards()
	{
		if (!HasAnyReward() || IsInvestigationFinished()) {
			rewards.SetActive(false);
			return;
		}

		rewards.SetUp(current, OnDecisionChanged);
	}

	/// <summary>
	/// Storage is the inverse of rewards: it appears only after the investigation finishes and
	/// lists the rewards kept in the relic state.
	/// </summary>
	void SetUpStorage()
	{
		if (!IsInvestigationFinished()) {
			storagePanel.SetActive(false);
			return;
		}

		storagePanel.SetUp(current.state.rewards);
	}

	/// <summary>
	/// Picks one of three layouts. A finished relic hides progress, decision and the marker. A
	/// model with a decision shows the decision panel and keeps progress hidden. Otherwise the
	/// progress panel is shown alone.
	/// </summary>
	void SetUpProgress()
	{
		if (current.IsInvestigationFinished()) {
			decisionMarker.SetActive(false);
			progress.SetActive(false);
			decision.SetActive(false);
			return;
		}

		if (Model.HasDecision) {
			decision.SetUp(current, OnDecisionChanged);
			decisionMarker.SetActive(ShouldDecisionMarkerBeActive());
			progress.SetActive(false);
			return;
		}

		progress.SetUp(current);
		decisionMarker.SetActive(false);
		progress.SetActive(true);
		decision.SetActive(false);
	}

	bool ShouldDecisionMarkerBeActive() =>
		current.IsInvestigationFinished() == false &&
		current.model.hideRequirementsPanel == false;

	/// <summary>
	/// The chosen index is written into the relic state first, because progress, rewards and the
	/// start button all read their requirements and reward sets from the current decision.
	/// </summary>
	void OnDecisionChanged(int decisionIndex)
	{
		State.decisionIndex = decisionIndex;
		SetUpProgress();
		SetUpRewards();
		UpdateStartButton();
	}

	protected override void OnUpdate()
	{
		UpdateStartButton();
		UpdateCancelButton();
		UpdateProductionSlots();
	}

	/// <summary>
	/// The start button disappears once the investigation has started. Its tooltip is enabled only
	/// while something blocks the start, which matches GetButtonTooltipDesc returning null when
	/// nothing does.
	/// </summary>
	void UpdateStartButton()
	{
		startButton.SetActive(!current.IsInvestigationStarted());
		startButtonText.text = GetText(GetStartButtonKey());
		buttonTooltipTrigger.enabled = !CanStartInvestigation();
	}

	void UpdateCancelButton() => cancelButton.SetActive(current.CanCancel());

	/// <summary>
	/// Checks run in priority order and the first hit wins. For example, a relic with forced
	/// requirements that lacks a good and also has no workers shows the forced-goods header, not
	/// the worker text. With no blocker, the model may replace the default label with its own key.
	/// </summary>
	string GetStartButtonKey()
	{
		if (AreForcedGoodsBlocking())
			return "GameUI_NoGoodsIconTooltip_Relic_Header";

		if (NoWorkersAssigned())
			return "GameUI_RelicPanel_ButtonText_NoWorker";

		if (IsOrderBlocking())
			return "GameUI_RelicPanel_ButtonText_NoOrder";

		if (AreInstantGoodsBlocking())
			return "GameUI_RelicPanel_ButtonText_NoGoods";

		if (!IsAnyRewardPicked())
			return "GameUI_RelicPanel_ButtonText_NoReward";

		if (!current.model.overridePanelButton)
			return "GameUI_RelicPanel_ButtonText_Default";

		return current.model.panelButtonText.key;
	}

	string GetButtonTooltipDesc()
	{
		if (AreForcedGoodsBlocking())
			return GetText("GameUI_NoGoodsIconTooltip_Relic_Desc");

		if (NoWorkersAssigned())
			return GetText("GameUI_RelicPanel_ButtonText_Tooltip_NoWorker");

		if (IsOrderBlocking())
			return GetText("GameUI_RelicPanel_ButtonText_Tooltip_NoOrder");

		if (AreInstantGoodsBlocking())
			return GetText("GameUI_RelicPanel_ButtonText_Tooltip_NoGoods");

		if (!IsAnyRewardPicked())
			return GetText("GameUI_RelicPanel_ButtonText_Tooltip_NoReward");

		return null;
	}

	/// <summary>
	/// Blinks only the element for the first blocking check, in the same order as
	/// GetStartButtonKey. Forced and instant goods share the goods blink.
	/// </summary>
	void HighlightBlockingElement()
	{
		if (AreForcedGoodsBlocking()) {
			goodsBlinkAnimator.Blink();
			return;
		}

		if (NoWorkersAssigned()) {
			workersBlinkAnimator.Blink();
			return;
		}

		if (IsOrderBlocking()) {
			ordersBlinkAnimator.Blink();
			return;
		}

		if (AreInstantGoodsBlocking()) {
			goodsBlinkAnimator.Blink();
			return;
		}

		if (!IsAnyRewardPicked()) {
			rewardsBlinkAnimator.Blink();
		}
	}

	/// <summary>
	/// productionSlots needs at least as many entries as State.workers has. Worker ids at or below
	/// zero count as empty and pass null.
	/// </summary>
	void UpdateProductionSlots()
	{
		for (int i = 0; i < State.workers.Length; i++) {
			productionSlots[i].UpdateSlot(GetWorkerForId(State.workers[i]));
		}
	}

	Scout GetWorkerForId(int id)
	{
		if (id <= 0) {
			return null;
		}

		return GameMB.VillagersService.GetVillager(id).GetRole<Scout>();
	}

	/// <summary>
	/// A relic without any workplace never reports missing workers. Otherwise, zero counted workers
	/// blocks the start.
	/// </summary>
	bool NoWorkersAssigned()
	{
		if (!current.HasAnyWorkplace()) {
			return false;
		}

		return current.CountWorkers() == 0;
	}

	/// <summary>
	/// A model with no decision rewards counts as picked, so it never blocks on rewards.
	/// </summary>
	bool IsAnyRewardPicked() =>
		Model.decisionsRewards.Length == 0 ||
		current.AnySetPicked();

	/// <summary>
	/// Debug mode skips every check. The checks here run in a different order from the display
	/// order, but the boolean result is the same.
	/// </summary>
	bool CanStartInvestigation()
	{
		if (DebugModes.Relics) {
			return true;
		}

		if (AreForcedGoodsBlocking())
			return false;

		if (NoWorkersAssigned())
			return false;

		if (!IsAnyRewardPicked())
			return false;

		if (IsOrderBlocking())
			return false;

		return !AreInstantGoodsBlocking();
	}

	/// <summary>
	/// Cancel is asserted to be allowed. Afterwards, rewards and progress are rebuilt because both
	/// show locked views only while the investigation runs.
	/// </summary>
	void CancelClicked()
	{
		Assert.IsTrue(current.CanCancel());
		current.Cancel();
		SetUpRewards();
		SetUpProgress();
		OnUpdate();

		PlayInvestigationStoppedSound();
	}

	/// <summary>
	/// A blocked click blinks the first blocking element and plays the failed sound instead of
	/// starting. On success, rewards and progress are rebuilt so they switch to their started
	/// views, and the start button hides.
	/// </summary>
	void StartClicked()
	{
		if (!CanStartInvestigation()) {
			HighlightBlockingElement();
			PlayFailedClickSound();
			return;
		}

		current.StartInvestigation();
		SetUpRewards();
		SetUpProgress();
		UpdateStartButton();
		PlayRegularClickSound();
		PlayInvestigationStartedSound();
	}

	bool HasAnyEffect() => Model.effectsTiers.Length != 0 || Model.activeEffects.Length != 0;

	bool HasAnyReward() => Model.rewardsTiers.Length != 0 || Model.decisionsRewards.Length != 0;

	bool IsOrderBlocking()
	{
		if (!current.HasOrder())
			return false;

		return GameMB.OrdersService.CanComplete(State.order, Model.orderModel) == false;
	}

	/// <summary>
	/// Applies only to relics with no workplace. Every required goods set must have its currently
	/// picked good available in main storage; e.g. with two sets where the second set's pick is
	/// missing, this returns true.
	/// </summary>
	bool AreInstantGoodsBlocking()
	{
		if (current.HasAnyWorkplace()) {
			return false;
		}

		foreach (GoodsSet goodsSet in current.GetRequriedGoods()) {
			GoodRef required = current.GetCurrentDecisionPickedGoodFor(goodsSet);
			if (!GameMB.StorageService.Main.IsAvailable(required))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Runs the same storage check as AreInstantGoodsBlocking, but it is switched on by the model's
	/// forceRequirements flag rather than the workplace test. So it can also block relics that have
	/// workplaces.
	/// </summary>
	bool AreForcedGoodsBlocking()
	{
		if (!current.model.forceRequirements)
			return false;

		foreach (GoodsSet goodsSet in current.GetRequriedGoods()) {
			GoodRef required = current.GetCurrentDecisionPickedGoodFor(goodsSet);
			if (!GameMB.StorageService.Main.IsAvailable(required))
				return true;
		}

		return false;
	}

	bool IsInvestigationFinished() => current.IsInvestigationFinished();

	void SetAsSeen() => current.state.seen = true;

	void PlayInvestigationStartedSound()
	{
		PlayRegularStartedSound();
		PlayWorkingEffectSound();
	}

	/// <summary>
	/// When no start sound is configured, the null-conditional passes null to the sounds manager.
	/// </summary>
	void PlayRegularStartedSound() => MB.SoundsManager.PlaySoundEffect(Model.investigationStartSound?.GetNext());

	void PlayWorkingEffectSound()
	{
		if (!current.HasWorkingEffects()) {
			return;
		}

		MB.SoundsManager.PlaySoundEffect(MB.Sounds.RelicStartWithWorkingEffects);
	}

	/// <summary>
	/// The stop sound plays only for relics with working effects.
	/// </summary>
	void PlayInvestigationStoppedSound()
	{
		if (!current.HasWorkingEffects()) {
			return;
		}

		MB.SoundsManager.PlaySoundEffect(MB.Sounds.RelicStopWithWorkingEffects);
	}

	/// <summary>
	/// Rebuilds the three parts whose layout depends on the finished state: progress hides, rewards
	/// hide and storage appears.
	/// </summary>
	void OnRelicResolved()
	{
		SetUpProgress();
		SetUpRewards();
		SetUpStorage();
	}

	GameObject GetContent() => content;

	void SetUpGoodsMenu() => MB.TooltipsService.Get<GoodsMenu>().ForceHide();

	/// <summary>
	/// Binds serialized references to their child paths under the panel.
	/// </summary>
	protected override void EditorSetUp()
	{
		base.EditorSetUp();
		this.EnsureComponent(progress, out progress, "Content/ProgressPanel");
		this.EnsureComponent(decision, out decision, "Content/DecisionPanel");
		this.EnsureComponent(effects, out effects, "Content/EffectsPanel");
		this.EnsureComponent(rewards, out rewards, "Content/RewardsPanel");
		this.EnsureComponent(startButton, out startButton, "Content/Start");
		this.EnsureComponent(cancelButton, out cancelButton, "Content/Cancel");
		this.EnsureComponent(startButtonText, out startButtonText, "Content/Start/Text");
		this.EnsureComponent(buttonTooltipTrigger, out buttonTooltipTrigger, "Content/Start");
		this.EnsureComponent(storagePanel, out storagePanel, "Content/Storage");
		EnsureComponent(decisionMarker, out decisionMarker, "Content/Arrows");
		this.EnsureComponent(rewardsBlinkAnimator, out rewardsBlinkAnimator, "Content/RewardsPanel/Blink");
		this.EnsureComponent(workersBlinkAnimator, out workersBlinkAnimator, "Content/WorkersPanel/Slots/Blink");
		this.EnsureComponent(goodsBlinkAnimator, out goodsBlinkAnimator, "Content/ProgressPanel/Slots/Blink");
		this.EnsureComponent(ordersBlinkAnimator, out ordersBlinkAnimator, "Content/ProgressPanel/Order/Blink");
		this.EnsureArray(productionSlots, out productionSlots);
	}
}
}
