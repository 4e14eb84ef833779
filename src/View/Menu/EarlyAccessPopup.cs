/*
 * Shows the regular early-access popup, once, after the meta controller is ready. It shows when
 * the player has finished at least one game and has not seen the early-access popup, unless the
 * event conditions hold; in that case the event variant takes the slot instead. Showing waits two
 * frames and marks the popup as seen before animating it in.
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
	public class EarlyAccessPopup : Popup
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
			// This is the negation of the event check: a completed event whose popup is still
			// unseen suppresses this popup. Once the event popup has been shown, or the event is
			// incomplete, this one can appear.
			return ShouldShowRegularPopup() && !MeetsEventConditions();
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
			// Only the early-access flag is set here. The event flag stays untouched, so event
			// state remains as it was.
			State.earlyAccessPopupShown = true;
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
