/*
 * Opens the capital from the world map and keeps a notice indicator on the button current. A click
 * sends the field at the map origin to the capital-clicked stream. The indicator is evaluated once
 * the map is ready, and again each time the capital is closed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
public class EnterCitadelButton : WorldMB {
	[SerializeField] Button button;
	[SerializeField] GameObject indicator;

	void Start() {
		StartButton();
		PrepareForEvents();
		CallWhenMapReady(SetUpIndicator);
	}

	#region Setup

	void PrepareForEvents() {
		// AddTo ties this subscription to the component, so a destroyed button stops reacting to
		// capital closes.
		WorldMB.WorldBlackboardService.OnCapitalClosed
			.Subscribe(_ => SetUpIndicator())
			.AddTo(this);
	}

	void StartButton() => button.AddCallback(OpenCitadel);

	#endregion

	#region Events

	void OpenCitadel() {
		var field = WorldMB.WorldMapService.GetField(Vector3Int.zero);
		WorldMB.WorldBlackboardService.OnCapitalFieldClicked.OnNext(field);
	}

	#endregion

	void SetUpIndicator() {
		indicator.SetActive(ShouldIndicatorBeActive());
	}

	bool ShouldIndicatorBeActive() {
		if (MB.IsIronman) {
			return ShouldIndicatorBeActiveInIronman();
		}

		// Outside ironman the indicator shows only while no capital upgrade is unlocked: 0
		// unlocked gives true, 1 or more gives false.
		return MB.MetaStateService.Capital.unlockedUpgrades.Count == 0;
	}

	bool ShouldIndicatorBeActiveInIronman()
		=> MB.IronmanService.CanAffordAnyUpgrade() || WorldMB.NarrationService.HasAnyImportantTopics();

	void EditorSetUp() {
		this.EnsureComponent(ref button);
		this.EnsureComponent(ref indicator, "Indicator");
	}
}
}
