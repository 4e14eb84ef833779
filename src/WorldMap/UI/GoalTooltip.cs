/*
 * Tooltip that describes a goal. Show stores the goal model and state, fills the icon, texts and
 * reward slots, marks the layouts for rebuild and then animates in over the target. Reward slots
 * are filled by index, and the slots past the last reward are hidden, so slots left from a
 * previous goal do not show. Layouts are marked for rebuild again every frame in Update.
 */
using System.Collections.Generic;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
public class GoalTooltip : Tooltip {
	[SerializeField] Image icon;
	[SerializeField] TMP_Text nameText;
	[SerializeField] TMP_Text labelText;
	[SerializeField] TMP_Text objectiveText;
	[SerializeField] GameObject expParent;
	[SerializeField] TMP_Text expText;
	[SerializeField] List<MetaRewardSlot> rewardsSlots;
	[SerializeField] List<LayoutGroup> layoutGroups;

	GoalModel model;
	GoalState state;

	#region Setup

	public void Show(RectTransform target, GoalModel model, GoalState state) {
		this.model = model;
		this.state = state;
		SetUpIcon();
		SetUpTexts();
		SetUpSlots();
		UpdateLayouts();
		AnimateShow(target);
	}

	void SetUpIcon() {
		icon.sprite = model.icon;
	}

	void SetUpTexts() {
		nameText.text = model.displayName.Text;
		labelText.text = model.label.ToString();
		objectiveText.text = model.Description;
	}

	void SetUpSlots() {
		int index = 0;

		foreach (var reward in model.rewards) {
			// After the loop, index equals the reward count, so HideRest gets the first unused
			// slot; with 3 rewards it gets 3.
			this.GetOrCreate(rewardsSlots, index++).Show(reward);
		}

		this.HideRest(rewardsSlots, index);
	}
	#endregion

	#region Update

	void Update() {
		UpdateLayouts();
	}

	void UpdateLayouts() {
		foreach (var group in layoutGroups) {
			LayoutRebuilder.MarkLayoutForRebuild(group.GetRectTransform());
		}
	}

	#endregion
	/// <summary>
	/// The show delay is read from the capitalUpgradeDelay setting.
	/// </summary>
	protected override float GetShowDelay() => MB.Settings.tooltipsConfig.capitalUpgradeDelay;

	protected override void EditorSetUp() {
		base.EditorSetUp();
		this.EnsureComponent(ref icon, "IconParent/Mask/Icon");
		this.EnsureComponent(ref nameText, "Name");
		this.EnsureComponent(ref labelText, "Label");
		this.EnsureComponent(ref objectiveText, "Goal/ObjectiveText");
		this.EnsureComponent(ref expParent, "Rewards/ExpSlot");
		this.EnsureComponent(ref expText, "Rewards/ExpSlot/Amount");
		this.EnsureArray(ref rewardsSlots);
		this.EnsureArray(ref layoutGroups);
	}
}
}
