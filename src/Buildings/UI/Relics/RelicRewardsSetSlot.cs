/*
 * One clickable set of reward effects for a relic decision. SetUpActive makes it selectable and
 * stores the click callback, while SetUpPicked shows the same content with the button disabled.
 * The checkmark marks the set matching the state's decisionIndex. The tooltip is enabled only when
 * the decision has a tag, and it reads that tag through callbacks set once in Start.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Effects;
using Rendania.View.HUD;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Model;

namespace Rendania.Buildings.UI.Relics {
public class RelicRewardsSetSlot : MB {

	[SerializeField]
	Button button;

	[SerializeField]
	TMPro.TMP_Text label;

	[SerializeField]
	Image blend;
	
	[SerializeField]
	GameObject checkmark;

	[SerializeField]
	SimpleTooltipRemoteTrigger tooltipTrigger;

	[SerializeField]
	List<EffectSlot> slots;

	Relic relic;
	int decisionIndex;
	Action<int> onClicked;

	/// <summary>
	/// Listeners are wired once. Later SetUp calls only change the fields the handlers read, so a
	/// slot can be reused for another relic or decision.
	/// </summary>
	void Start()
	{
		StartTriggers();
		StartButtons();
	}

	void StartTriggers() => tooltipTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);

	void StartButtons() => button.onClick.AddListener(OnClick);

	public void SetUpActive(Relic relic, int decisionIndex, IEnumerable<EffectModel> effects,
	                        Action<int> onClicked)
	{
		this.relic = relic;
		this.onClicked = onClicked;
		this.decisionIndex = decisionIndex;
		
		SetUpEffects(slots, effects, false);

		SwitchButton(true);
		SetUpLabel();
		SetUpCheckmark();
		SetUpTrigger();
		SetActive(true);
	}
	
	/// <summary>
	/// Leaves onClicked as it was; clicks cannot reach it because the button is made
	/// non-interactive.
	/// </summary>
	public void SetUpPicked(Relic relic, int decisionIndex, IEnumerable<EffectModel> effects)
	{
		this.relic = relic;
		this.decisionIndex = decisionIndex;
		
		SetUpEffects(slots, effects, false);

		SwitchButton(false);
		SetUpLabel();
		SetUpCheckmark();
		SetUpTrigger();
		SetActive(true);
	}

	/// <summary>
	/// Moves the blend's sibling position via MoveSibling(!isOn), and the blend catches raycasts
	/// only while the button is on.
	/// </summary>
	void SwitchButton(bool isOn)
	{
		button.interactable = isOn;
		blend.transform.MoveSibling(!isOn);
		blend.raycastTarget = isOn;
	}

	void SetUpCheckmark() => checkmark.SetActive(relic.state.decisionIndex == decisionIndex);

	void SetUpLabel() => label.text = relic.GetDecisionLabel(decisionIndex);

	void OnClick() => onClicked(decisionIndex);

	void SetUpTrigger() => tooltipTrigger.enabled = HasDecisionTag();

	string GetTooltipHeader() => relic.GetDecision(decisionIndex).decisionTag.ToString();

	/// <summary>
	/// Uses the generic description key with the decision tag as its argument.
	/// </summary>
	string GetTooltipDesc() => GetText("DecisionTag_Generic_Desc", relic.GetDecision(decisionIndex).decisionTag);

	bool HasDecisionTag() => relic.GetDecision(decisionIndex).decisionTag != null;

	void EditorSetUp()
	{
		this.EnsureComponent(button, out button);
		this.EnsureComponent(tooltipTrigger, out tooltipTrigger, "BG");
		this.EnsureComponent(blend, out blend, "BG");
		this.EnsureComponent(label, out label, "Label");
		EnsureComponent(checkmark, out checkmark, "Toggle/BG/Checkmark");
		this.EnsureArray(slots, out slots);
	}
}
}
