/*
 * Button that requests the games history popup, passing whether it should animate in, and can hide
 * itself during the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {
public class GamesHistoryPopupButton : WorldMB {
	[SerializeField] Button button;
	[SerializeField] bool playShowAnim = true;
	[SerializeField] bool hideForTutorial = true;
	void Start() {
		StartButton();
		CallWhenMapReady(Refresh);
	}

	#region Setup

	void StartButton() => button.AddCallback(OnClick);

	#endregion

	void OnClick() {
		MB.BlackboardService.GamesHistoryPopupRequested.OnNext(playShowAnim);
	}

	void Refresh() {
		SetUpButton();
	}

	#region Setup

	void SetUpButton() {
		// The button stays visible if the tutorial is inactive or hideForTutorial is off, and is
		// hidden only when both hold.
		SetActive(!MB.TutorialService.IsActive() || !hideForTutorial);
	}

	#endregion

	void Reset() {
		this.EnsureComponent(ref button);
	}
}
}
