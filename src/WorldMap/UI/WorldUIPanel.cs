/*
 * Panel that toggles with the field preview. When a playable field is clicked it shows if
 * showOnField is set and hides otherwise, and when the preview closes it does the opposite. Both
 * subscriptions end with this object through AddTo.
 */
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.UI {
public class WorldUIPanel : WorldMB {
	[SerializeField] bool showOnField;
	[SerializeField] AnimatedPanel animatedPanel;

	private void Start() {
		PrepareForFieldClicked();
		PrepareForFieldClosed();
	}

	#region Events

	void PrepareForFieldClicked() {
		WorldMB.WorldBlackboardService.OnPlayableFieldClicked
			.Subscribe(_ => OnPlayableFieldClicked())
			.AddTo(this);
	}

	void PrepareForFieldClosed() {
		WorldMB.WorldBlackboardService.OnFieldPreviewClosed
			.Subscribe(_ => OnFieldPreviewClosed())
			.AddTo(this);
	}

	void OnPlayableFieldClicked() {
		if (showOnField) {
			animatedPanel.Show();
		} else {
			animatedPanel.Hide();
		}
	}

	void OnFieldPreviewClosed() {
		if (showOnField) {
			animatedPanel.Hide();
		} else {
			animatedPanel.Show();
		}
	}

	#endregion

	void Reset() {
		this.EnsureComponent(ref animatedPanel);
	}
}
}
