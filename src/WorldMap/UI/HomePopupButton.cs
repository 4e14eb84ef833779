/*
 * World-map button that opens the gender pick popup first if no hand type is set, and the home
 * popup otherwise. It is interactable only when meta perks enable home, shows a lock tooltip only
 * while disabled, and lights a marker for important topics; the view refreshes once the map is
 * ready and after the goals or home popup closes.
 */
using Rendania.Services;
using Rendania.Model.Goals;
using Rendania.WorldMap;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
	public class HomePopupButton : WorldMB
	{
		[UnityEngine.SerializeField]
		private Button button;

		[UnityEngine.SerializeField]
		private GameObject topicsMarker;

		[UnityEngine.SerializeField]
		private SimpleTooltipRemoteTrigger trigger;

		[UnityEngine.SerializeField]
		private GoalModel homeGoal;

		private void Start()
		{
			StartButton();
			StartTrigger();
			PrepareForEvents();
			CallWhenMapReady(UpdateView);
		}

		private void StartTrigger()
		{
			trigger.SetUp(GetTooltipDesc);
		}

		private void StartButton()
		{
			button.AddCallback(OnButtonClicked);
		}

		private void PrepareForEvents()
		{
			BlackboardService.GoalsPopupClosed
				.Subscribe(_ => UpdateView())
				.AddTo(this);
			WorldBlackboardService.HomePopupCloseRequested
				.Subscribe(_ => UpdateView())
				.AddTo(this);
		}

		private void OnButtonClicked()
		{
			if (!GenderPicked())
			{
				OpenGenderPickPopup();
				return;
			}

			OpenPopup();
		}

		private bool GenderPicked()
		{
			// A negative handType means no choice has been made yet; zero or above counts as
			// picked.
			return MetaStateService.Narration.handType >= 0;
		}

		private void OpenGenderPickPopup()
		{
			WorldBlackboardService.GenderPickPopupRequested.OnNext(Unit.Default);
		}

		private void OpenPopup()
		{
			WorldBlackboardService.HomePopupRequested.OnNext(Unit.Default);
		}

		private void UpdateView()
		{
			UpdateButton();
			// UpdateMarker reads button.interactable, so UpdateButton must run first.
			UpdateMarker();
		}

		private void UpdateMarker()
		{
			topicsMarker.SetActive(button.interactable && NarrationService.HasAnyImportantTopics());
		}

		private void UpdateButton()
		{
			button.interactable = MetaPerksService.IsHomeEnbabled();
			trigger.enabled = !button.interactable;
		}

		private string GetTooltipDesc()
		{
			// In a demo build whose home goal is outside the demo, the lock text names the demo
			// instead of the goal.
			if (Build.isDemo && !homeGoal.isInDemo)
			{
				return GetText(Texts.LockedInDemo);
			}

			return GetText("WorldUI_HomePopupButton_LockedTooltip", homeGoal.displayName);
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(ref button);
			this.EnsureComponent(ref trigger);
			EnsureComponent(ref topicsMarker, "Marker");
		}
	}
}
