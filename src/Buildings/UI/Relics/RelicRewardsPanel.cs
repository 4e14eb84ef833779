/*
 * Shows what a relic will give: either dynamic rewards drawn from reward tiers, or one set slot
 * per decision reward. SwitchContent turns on exactly one of the dynamic, sets or regular views.
 * It also sets the height, 130 for sets and 80 otherwise with the defaults. The decision callback
 * from SetUp is passed to each active set slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI.Relics {
public class RelicRewardsPanel : GameMB {

	[Header("Dynamic Sizes"), SerializeField]
	float regularHeight = 80f;

	[SerializeField]
	float setsHeight = 130f;

	[SerializeField]
	RectTransform rect;

	[SerializeField]
	GameObject setsParent;

	[SerializeField]
	GameObject regularParent;

	[SerializeField]
	RelicDynamicRewardsPanel dynamicPanel;

	[SerializeField]
	List<RelicRewardsSetSlot> sets;

	[SerializeField]
	List<EffectSlot> regularSlots;

	Relic relic;
	Action<int> onDecisionChanged;

	RelicState State => relic.state;

	public void SetUp(Relic relic, Action<int> onDecisionChanged)
	{
		this.relic = relic;
		this.onDecisionChanged = onDecisionChanged;

		SetUpContent();
		SetActive(true);
	}
	
	void SetUpContent()
	{
		if (relic.model.hasDynamicRewards) {
			SetUpDynamicRewards();
			return;
		}
		
		SetUpSets();
	}

	/// <summary>
	/// Once the investigation starts, sets are shown as picked and can no longer be clicked.
	/// </summary>
	void SetUpSets()
	{
		SwitchContent(false, true, false);
		if (relic.IsInvestigationStarted()) {
			SetUpLockedSets();
			return;
		}
		
		SetUpActiveSets();
	}
	
	void SetUpActiveSets()
	{
		int i = 0;
		foreach (EffectsTable _ in relic.model.decisionsRewards) {
			GetOrCreate(sets, i)
				.SetUpActive(relic, i, GetRewardsFor(i), onDecisionChanged);
			i++;
		}

		HideRest(sets, i);
	}
	
	void SetUpLockedSets()
	{
		int i = 0;
		foreach (EffectsTable _ in relic.model.decisionsRewards) {
			GetOrCreate(sets, i)
				.SetUpPicked(relic, i, GetRewardsFor(i));
			i++;
		}

		HideRest(sets, i);
	}

	/// <summary>
	/// Maps the effect names stored in the state's rewards set for this decision to their models
	/// through Settings.
	/// </summary>
	IEnumerable<EffectModel> GetRewardsFor(int index) =>
		State.rewardsSets[index].Select(e => Settings.GetEffect(e));

	/// <summary>
	/// After finishing, the tier at currentDynamicReward is shown. Once the last tier is reached,
	/// that last tier is shown. Otherwise the dynamic panel is set up and receives this method as a
	/// callback.
	/// </summary>
	void SetUpDynamicRewards()
	{
		if (relic.IsInvestigationFinished()) {
			SetUpEffects(regularSlots,
			             relic.state.rewardsTiers[State.currentDynamicReward]);
			SwitchContent(false, false, true);
			return;
		}

		if (relic.IsLastDynamicRewardReached()) {
			SetUpEffects(regularSlots,
			             relic.state.rewardsTiers.Last());
			SwitchContent(false, false,true);
			return;
		}
		
		dynamicPanel.SetUp(relic, SetUpDynamicRewards);
		SwitchContent(true, false, false);
	}

	void SwitchContent(bool dynamicOn, bool setsOn, bool regularOn)
	{
		dynamicPanel.SetActive(dynamicOn);
		setsParent.SetActive(setsOn);
		regularParent.SetActive(regularOn);
		rect.SetHeight(setsOn ? setsHeight : regularHeight);
	}

	void EditorSetUp()
	{
		this.EnsureComponent(rect, out rect);
		EnsureComponent(setsParent, out setsParent, "Sets");
		EnsureComponent(regularParent, out regularParent, "Regular");
		this.EnsureComponent(dynamicPanel, out dynamicPanel, "Dynamic");
		this.EnsureArray(sets, out sets, "Sets");
		this.EnsureArray(regularSlots, out regularSlots, "Regular");
	}
}
}
