/*
 * Drives the preview panel for a single picked villager, held in the static current field and
 * reachable through the static Instance set on Start. Show marks the villager as picked, fills
 * name, profession, race and faction icons, sorts the villager's resolve effects and perks into
 * slot groups, binds the resolve counter and then runs Update once. Every frame Update keeps the
 * house and workplace buttons in sync and closes the panel on cancel input or once current is
 * gone. Hide releases camera focus on the villager before clearing current, and the three buttons
 * focus the villager, its house or its workplace.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.Characters.UI
{
public class VillagerPanel : PreviewPanel
{
	/// <summary>
	/// Set in Start, so it stays null until this panel has started.
	/// </summary>
	public static VillagerPanel Instance;

	[SerializeField] Image raceIcon;
	[SerializeField] TMP_Text nameText;
	[SerializeField] Image factionIcon;
	[SerializeField] GameObject factionParentIcon;

	[SerializeField] TMP_Text professionText;

	[SerializeField] Button targetUnitButton;
	[SerializeField] Button targetHouseButton;
	[SerializeField] Button targetWorkplaceButton;

	[SerializeField] ResolveCounter resolveCounter;
	[SerializeField] ResolveEffectTooltip effectTooltip;

	[SerializeField] List<ResolveEffectSlot> needsEffectsSlots;
	[SerializeField] List<ResolveEffectSlot> racialEffectsSlots;
	[SerializeField] List<ResolveEffectSlot> globalEffectsSlots;

	[SerializeField] List<ResolveEffectSlot> otherPositiveEffectsSlots;
	[SerializeField] List<ResolveEffectSlot> otherNegativeEffectsSlots;
	[SerializeField] List<VillagerPerkSlot> positivePerksSlots;
	[SerializeField] List<VillagerPerkSlot> negativePerksSlots;

	/// <summary>
	/// Static, so every instance shares it; null while nothing is shown, which Update treats as a
	/// reason to hide.
	/// </summary>
	public static Villager current;

	protected override void Start()
	{
		base.Start();

		Instance = this;
		SetUpButtons();
	}

	void SetUpButtons()
	{
		targetUnitButton.onClick.AddListener(FocusVillager);
		targetHouseButton.onClick.AddListener(FocusHouse);
		targetWorkplaceButton.onClick.AddListener(FocusWorkplace);
	}

	void FocusVillager()
	{
		GameMB.GameBlackboardService.OnFocusTransformRequested.OnNext(current.transform);
	}

	void FocusHouse()
	{
		GameMB.GameInputService.Focus(current.GetHouse(), true);
	}

	void FocusWorkplace()
	{
		// Reached only from the workplace button, which UpdateButtons disables when workId is not
		// above zero.
		GameMB.GameInputService.Focus(GameMB.BuildingsService.GetBuilding(current.state.workId), true);
	}

	public void Show(Villager villager)
	{
		// Showing the same villager again does nothing, so the slots are not rebuilt; Hide sets
		// current to null so the next Show goes ahead.
		if (villager == current) return;

		SetUp();
		SetCurrent(villager);
		SetUpMainPanel();
		SetUpEffects();
		SetUpCounter();
		// Runs the frame update at once so the button states match the new villager before the
		// next frame.
		Update();
	}

	void SetCurrent(Villager villager)
	{
		current = villager;
		current.ShowPicked();
	}

	void SetUpMainPanel()
	{
		nameText.text = GetNameText();
		professionText.text = current.professionModel.displayName.Text;
		raceIcon.sprite = current.raceModel.roundIcon;
		factionIcon.sprite = GetFactionIcon();
		// The faction frame is hidden when GetFactionIcon returns null.
		factionParentIcon.SetActive(factionIcon.sprite != null);
	}

	Sprite GetFactionIcon()
	{
		// No icon unless the villager has an external name and that name belongs to the configured
		// town faction.
		if (current.externalName.IsNone())
			return null;

		if (!GameMB.TwitchChatGameService.IsActorOf(current.externalName, MB.Settings.twitchConfig.townFaction))
			return null;

		return MB.Settings.twitchConfig.townFaction.icon;
	}

	string GetNameText()
	{
		// An external name, when set, replaces the villager's own name.
		if (!current.externalName.IsNone())
			return current.externalName;

		return current.state.name;
	}

	void SetUpCounter()
	{
		resolveCounter.SetUp(current);
	}

	void SetUpEffects()
	{
		SetUpNeedsEffects();
		SetUpGlobalEffects();
		SetUpRacialEffects();
		SetUpOtherPositiveEffects();
		SetUpOtherNegativeEffects();
		SetUpPositivePerks();
		SetUpNegativePerks();
	}

	void SetUpNeedsEffects()
	{
		int used = 0;
		// Needs slots are indexed directly rather than through GetOrCreate, so the list must hold
		// at least one slot per visible need of the race; hidden needs take no slot.
		foreach (var need in current.raceModel.needs)
		{
			if (need.isVisible)
				needsEffectsSlots[used++].SetUp(current, need.effect, effectTooltip);
		}

		// Each group passes its filled count to HideRest once its loop ends.
		this.HideRest(needsEffectsSlots, used);
	}

	void SetUpGlobalEffects()
	{
		int used = 0;
		// Each effect group scans the whole resolveEffects collection again, looking up the model
		// by key and keeping only its own type.
		foreach (var state in current.state.resolveEffects)
		{
			var model = MB.Settings.GetResolveEffect(state.Key);
			if (model.type == ResolveEffectType.Global)
				this.GetOrCreate(globalEffectsSlots, used++).SetUp(current, model, effectTooltip);
		}

		this.HideRest(globalEffectsSlots, used);
	}

	void SetUpRacialEffects()
	{
		int used = 0;
		foreach (var state in current.state.resolveEffects)
		{
			var model = MB.Settings.GetResolveEffect(state.Key);
			if (model.type == ResolveEffectType.Race)
				this.GetOrCreate(racialEffectsSlots, used++).SetUp(current, model, effectTooltip);
		}

		this.HideRest(racialEffectsSlots, used);
	}

	void SetUpOtherPositiveEffects()
	{
		int used = 0;
		foreach (var state in current.state.resolveEffects)
		{
			var model = MB.Settings.GetResolveEffect(state.Key);
			// Other effects with a resolve of exactly zero match neither this filter nor the
			// negative one, so they get no slot.
			if (model.type == ResolveEffectType.Other && model.resolve > 0)
				this.GetOrCreate(otherPositiveEffectsSlots, used++).SetUp(current, model, effectTooltip);
		}

		this.HideRest(otherPositiveEffectsSlots, used);
	}

	void SetUpOtherNegativeEffects()
	{
		int used = 0;
		foreach (var state in current.state.resolveEffects)
		{
			var model = MB.Settings.GetResolveEffect(state.Key);
			if (model.type == ResolveEffectType.Other && model.resolve < 0)
				this.GetOrCreate(otherNegativeEffectsSlots, used++).SetUp(current, model, effectTooltip);
		}

		this.HideRest(otherNegativeEffectsSlots, used);
	}

	void SetUpPositivePerks()
	{
		int used = 0;

		// Perks are gathered in a fixed order: workplace, weather, needs, house (only when the
		// villager has one) and other, and the slot order follows it.
		foreach (var perk in current.state.perks.workplacePerks)
			SetUpPositivePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.weatherPerks)
			SetUpPositivePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.needsPerks)
			SetUpPositivePerkSlot(ref used, perk);

		if (current.HaveHouse())
			foreach (var perk in current.GetHouse().state.housingPerks)
				SetUpPositivePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.otherPerks)
			SetUpPositivePerkSlot(ref used, perk);

		this.HideRest(positivePerksSlots, used);
	}

	void SetUpNegativePerks()
	{
		int used = 0;

		// The negative scan reads the same perk lists except the housing perks.
		foreach (var perk in current.state.perks.workplacePerks)
			SetUpNegativePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.weatherPerks)
			SetUpNegativePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.needsPerks)
			SetUpNegativePerkSlot(ref used, perk);

		foreach (var perk in current.state.perks.otherPerks)
			SetUpNegativePerkSlot(ref used, perk);

		this.HideRest(negativePerksSlots, used);
	}

	/// <summary>
	/// index advances only when a slot is filled, so it ends as the count of used slots across all
	/// sources.
	/// </summary>
	void SetUpPositivePerkSlot(ref int index, string perkName)
	{
		var model = MB.Settings.GetVillagerPerk(perkName);
		if (model.isPositive && ShouldDisplayAsPerk(model))
			this.GetOrCreate(positivePerksSlots, index++).SetUp(model);
	}

	void SetUpNegativePerkSlot(ref int index, string perkName)
	{
		var model = MB.Settings.GetVillagerPerk(perkName);
		if (!model.isPositive && ShouldDisplayAsPerk(model))
			this.GetOrCreate(negativePerksSlots, index++).SetUp(model);
	}

	bool ShouldDisplayAsPerk(VillagerPerkModel model)
	{
		// Resolve-effect perks never get a perk slot.
		if (model is VillagerResolveEffectPerkModel) return false;

		return true;
	}

	void Update()
	{
		// Runs as the Unity per-frame message and does nothing while the panel is inactive.
		if (!IsActive()) return;

		if (current != null)
			UpdateButtons();
		// Cancel input or a lost villager both close the panel.
		if (MB.InputService.WasCanceled() || current == null)
			Hide();
	}

	void UpdateButtons()
	{
		// A workId of zero or less means no workplace, which disables that button.
		targetWorkplaceButton.interactable = current.state.workId > 0;
		targetHouseButton.interactable = current.HaveHouse();
	}

	public override void Hide()
	{
		base.Hide();
		// Focus is released before current is cleared because the release needs the villager's
		// transform.
		if (current != null)
			GameMB.GameBlackboardService.OnFocusTransformReleased.OnNext(current.transform);
		current = null;
	}

	protected override void EditorSetUp()
	{
		base.EditorSetUp();
		this.EnsureComponent(raceIcon, out raceIcon, "Content/MainPanel/RaceIconParent/Mask/Icon");
		this.EnsureComponent(nameText, out nameText, "Content/MainPanel/Name");
		EnsureComponent(factionParentIcon, out factionParentIcon, "Content/MainPanel/FactionIconParent");
		this.EnsureComponent(factionIcon, out factionIcon, "Content/MainPanel/FactionIconParent/Mask/Icon");
		this.EnsureComponent(professionText, out professionText, "Content/MainPanel/Profession");
		this.EnsureComponent(targetUnitButton, out targetUnitButton, "Content/TargetUnitButton");
		this.EnsureComponent(targetHouseButton, out targetHouseButton, "Content/TargetHouseButton");
		this.EnsureComponent(targetWorkplaceButton, out targetWorkplaceButton, "Content/TargetWorkplaceButton");
		this.EnsureComponent(effectTooltip, out effectTooltip, "Content/ResolveEffectTooltip");
		this.EnsureComponent(resolveCounter, out resolveCounter, "Content/ResolveCounter");
		this.EnsureArray(needsEffectsSlots, out needsEffectsSlots, "Content/NeedsEffectsSlots");
		this.EnsureArray(racialEffectsSlots, out racialEffectsSlots, "Content/RacialEffectsSlots");
		this.EnsureArray(globalEffectsSlots, out globalEffectsSlots, "Content/GlobalEffectsSlots");
		this.EnsureArray(otherPositiveEffectsSlots, out otherPositiveEffectsSlots, "Content/OtherPositiveEffectsSlots");
		this.EnsureArray(otherNegativeEffectsSlots, out otherNegativeEffectsSlots, "Content/OtherNegativeEffectsSlots");
		this.EnsureArray(positivePerksSlots, out positivePerksSlots, "Content/OtherPositiveEffectsSlots");
		this.EnsureArray(negativePerksSlots, out negativePerksSlots, "Content/OtherNegativeEffectsSlots");
	}
}
}
