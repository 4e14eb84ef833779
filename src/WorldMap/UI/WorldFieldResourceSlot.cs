/*
 * Resource icon slot that shows a tooltip for its good while hovered. showingTooltip records that
 * a tooltip was opened, so disabling the slot during a hover also hides the tooltip.
 */
using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
public class WorldFieldResourceSlot : MB, IPointerEnterHandler, IPointerExitHandler {
	[SerializeField] Image icon;

	GoodModel good;
	bool showingTooltip;

	#region Setup

	public void SetUp(GoodModel good) {
		this.good = good;
		SetUpIcon();
		SetActive(true);
	}

	void SetUpIcon() {
		icon.sprite = good.icon;
	}

	#endregion

	#region Events

	public void OnPointerEnter(PointerEventData eventData) => ShowTooltip();

	public void OnPointerExit(PointerEventData eventData) => HideTooltip();

	#endregion

	void HideTooltip() {
		// The flag is cleared even when no tooltip instance is found.
		GetTooltip()?.Hide(RectTransform);
		showingTooltip = false;
	}

	void ShowTooltip() {
		showingTooltip = true;
		GetTooltip()?.Show(RectTransform, GetTooltipSettings(), good);
	}

	void OnDisable() {
		if (showingTooltip) {
			HideTooltip();
		}
	}

	GoodTooltip GetTooltip() => MB.TooltipsService.Get<GoodTooltip>();

	/// <summary>
	/// Settings come from an optional TooltipSettingsOverride component on this object.
	/// </summary>
	TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

	void EditorSetUp()
		=> this.EnsureComponent(ref icon, "Icon");
}
}
