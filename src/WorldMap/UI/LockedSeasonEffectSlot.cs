/*
 * Slot that marks a seasonal effect only as positive or negative, giving no detail of the effect.
 * SetUp picks the frame sprite and tint, the background and the icon from that one flag, then
 * activates the slot.
 */
using Rendania.View;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
public class LockedSeasonEffectSlot : MB {
	[SerializeField] Image frame;
	[SerializeField] Image icon;
	[SerializeField] GameObject positiveBG;
	[SerializeField] GameObject negativeBG;

	[Header("Manual Refs")]
	[SerializeField] Sprite positiveFrame;
	[SerializeField] Sprite negativeFrame;
	[SerializeField] Sprite positiveIcon;
	[SerializeField] Sprite negativeIcon;

	bool isPositive;

	#region Setup

	public void SetUp(bool isPositive) {
		this.isPositive = isPositive;
		SetUpFrame();
		SetUpBG();
		SetUpIcon();
		SetActive(true);
	}

	void SetUpFrame() {
		frame.sprite = GetFrameSprite();
		frame.color = GetFrameColor();
	}

	void SetUpBG() {
		// Exactly one background is active, so a reused slot that changes sign keeps no stale
		// background.
		positiveBG.SetActive(isPositive);
		negativeBG.SetActive(!isPositive);
	}

	void SetUpIcon() {
		icon.sprite = isPositive
			? positiveIcon
			: negativeIcon;
	}

	Sprite GetFrameSprite() {
		if (!isPositive) {
			return negativeFrame;
		}

		return positiveFrame;
	}

	/// <summary>
	/// Negative slots get a light red frame and positive slots light green, to match the chosen
	/// frame sprite.
	/// </summary>
	Color GetFrameColor() {
		if (!isPositive) {
			return Colors.LightRed;
		}

		return Colors.LightGreen;
	}

	#endregion

	void EditorSetUp() {
		this.EnsureComponent(ref frame, "Frame");
		this.EnsureComponent(ref icon, "Icon");
		this.EnsureComponent(ref positiveBG, "PositiveBG");
		this.EnsureComponent(ref negativeBG, "NegativeBG");
	}
}
}
