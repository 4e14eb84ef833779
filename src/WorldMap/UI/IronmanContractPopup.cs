/*
 * Shows the ironman contract popup after world loading, but only when ironman is on and the terms
 * are not yet accepted. While shown, it is registered with the back service, and a back action
 * just plays a failed-click sound. Accepting stores the flag, locks the buttons, plays a sound,
 * triggers the marker and hides the popup after hideDelay seconds. Declining loads the menu.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Rendania.Model.Meta;
using Rendania.Model.Sound;
using Rendania.View;
using Rendania.View.Popups;


namespace Rendania.WorldMap.UI {
public class IronmanContractPopup : Popup, IWorldObject, IBackable {
	[Header("Settings")]
	[SerializeField] float hideDelay = 2f;

	[Header("Manual Refs")]
	[SerializeField] Button acceptButton;
	[SerializeField] Button declineButton;
	[SerializeField] Animator acceptedMarker;
	[SerializeField] SoundRef acceptSound;

	protected override void Start() {
		base.Start();
		StarButtons();
		PrepareForEvents();
	}

	#region Setup

	void PrepareForEvents() {
		// SetUp waits for the world services' loading callback instead of running directly in
		// Start.
		this.GetWorldServices().AddLoadingCallback(() => SetUp());
	}

	void StarButtons() {
		acceptButton.AddCallback(Accept);
		declineButton.AddCallback(Decline);
	}

	void SetUp() {
		if (!IsIronman) {
			return;
		}

		if (IsAccepted()) {
			return;
		}

		Show();
	}

	void Show() {
		RegisterBack();
		AnimateShow();
	}

	bool IsAccepted()
		=> MB.MetaStateService.Ironman.acceptedTerms;

	#endregion

	#region Events

	void Accept() {
		SetAsAccepted();
		// Both buttons are disabled first, so further clicks during the marker delay cannot accept
		// or decline again.
		DisableButtons();
		PlayAcceptedSound();
		AnimateMarker().Forget();
	}

	void PlayAcceptedSound() {
		MB.SoundsManager.PlaySoundEffect(acceptSound?.GetNext());
	}

	void SetAsAccepted()
		=> MB.MetaStateService.Ironman.acceptedTerms = true;

	async UniTaskVoid AnimateMarker() {
		acceptedMarker.SetTrigger("Show");
		// The destroy token cancels the wait if the popup is destroyed, so Hide is not reached in
		// that case.
		await Tasks.DelaySec(hideDelay, GetDestroyToken());
		Hide();
	}

	void Decline() {
		DisableButtons();
		MB.Controller.LoadMenu();
	}

	#endregion

	void DisableButtons() {
		acceptButton.interactable = false;
		declineButton.interactable = false;
	}

	#region BACKABLE

	void RegisterBack()
		=> MB.BackableService.Register(this);

	void UnregisterBack()
		=> MB.BackableService.Unregister(this);

	public void Back() {
		PlayFailedClickSound();
	}

	/// <summary>
	/// Unregistering here means every hide path, including the delayed hide after accepting,
	/// removes the popup from the back service.
	/// </summary>
	public override void Hide() {
		UnregisterBack();
		base.Hide();
	}

	#endregion

	protected override GameObject GetMainParent() => content.gameObject;

	protected override void EditorSetUp() {
		base.EditorSetUp();
		this.EnsureComponent(ref acceptButton, "Content/Accept");
		this.EnsureComponent(ref declineButton, "Content/Decline");
		this.EnsureComponent(ref acceptedMarker, "Content/AcceptedMarker");
	}
}
}
