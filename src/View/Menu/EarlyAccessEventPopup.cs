/*
 * Shows the early-access popup in its event variant, once, after the meta controller is ready. It
 * shows only if the player has finished at least one game, has not yet seen the early-access
 * popup, has completed the event and has not seen the event popup. Start wires the close button
 * and defers the check. Showing waits two frames, then sets both seen flags before the popup
 * animates in.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using Rendania.View.Popups;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
	public class EarlyAccessEventPopup : Popup
	{
		[SerializeField] private Button closeButton;

		public MarketingState State => MetaStateService.Marketing;

		protected override void Start()
		{
			base.Start();
			StartButton();
			CallWhenMetaControllerReady(CheckForShowingConditions);
		}

		private void StartButton()
		{
			closeButton.onClick.AddListener(base.Hide);
		}

		private void CheckForShowingConditions()
		{
			if (ShouldShow())
			{
				Show().Forget();
			}
		}

		private bool ShouldShow()
		{
			// Both parts must pass. EarlyAccessPopup combines the same regular check with the
			// negation of MeetsEventConditions, so for any one state at most one of the two popups
			// shows.
			return ShouldShowRegularPopup() && MeetsEventConditions();
		}

		private static bool ShouldShowRegularPopup()
		{
			return MetaStateService.Stats.gamesFinished > 0
			       && !MetaStateService.Marketing.earlyAccessPopupShown;
		}

		private bool MeetsEventConditions()
		{
			return !State.sfEventPopupShown && State.sfEventCompleted;
		}

		private async UniTaskVoid Show()
		{
			await Tasks.DelayFrame(2, GetDestroyToken());
			MarkAsSeen();
			AnimateShow();
		}

		private void MarkAsSeen()
		{
			// Both flags are set before the animation, so the popup counts as seen even if it is
			// closed at once. Setting earlyAccessPopupShown also makes ShouldShowRegularPopup fail
			// on every later start.
			State.earlyAccessPopupShown = true;
			State.sfEventPopupShown = true;
		}

		protected override GameObject GetMainParent()
		{
			return content.gameObject;
		}

		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			this.EnsureComponent(closeButton, out closeButton, "Content/Close");
			base.Hide();
		}
	}
}
