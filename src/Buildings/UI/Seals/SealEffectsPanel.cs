/*
 * Shows the seal game's effect: the current one while it is set, otherwise the next one with a
 * countdown. The panel turns itself off when the game is finished. Otherwise it refreshes once on
 * enable and then every frame through Unity's Update. IsEffectActive drives the header, the timer
 * visibility, which effect is shown and the name's position.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI.Seals
{
	public class SealEffectsPanel : GameMB
	{
		[SerializeField]
		private EffectSlot slot;

		[SerializeField]
		private TMP_Text headerText;

		[SerializeField]
		private TMP_Text timerText;

		[SerializeField]
		private TMP_Text nameText;

		[Header("Settings")]
		[SerializeField]
		private float nameYWithTimer = -35f;

		[SerializeField]
		private float nameYWithoutTimer = -35f;

		private SealGameState State => StateService.SealGame;

		private void OnEnable()
		{
			if (ReputationService.IsGameFinished())
			{
				Deactivate();
			}
			else
			{
				Update();
			}
		}

		private void Update()
		{
			SetUpHeader();
			SetUpTimer();
			SetUpEffect();
		}

		private void SetUpTimer()
		{
			timerText.text = MB.RichTextService.GetMinSecTimer(GetTimeLeft());
			// The countdown appears only while no effect is active, that is, while the next effect
			// is being shown.
			timerText.SetActive(!IsEffectActive());
		}

		private float GetTimeLeft()
		{
			// Counts down to the Storm season of the current calendar year.
			return CalendarService.GetSecondsLeftTo(new GameDate(CalendarService.Year, Season.Storm));
		}

		private void SetUpHeader()
		{
			headerText.text = GetText(IsEffectActive() ? "GameUI_SealPanel_EffectsPanel_Header_Current" : "GameUI_SealPanel_EffectsPanel_Header");
		}

		private void SetUpEffect()
		{
			slot.SetUp(GetEffectToShow());
			// The name's vertical anchor moves depending on whether the timer is visible.
			nameText.rectTransform.SetAnchoredY(IsEffectActive() ? nameYWithoutTimer : nameYWithTimer);
		}

		private EffectModel GetEffectToShow()
		{
			return MB.Settings.GetEffect(IsEffectActive() ? State.currentEffect : State.nextEffect);
		}

		private bool IsEffectActive()
		{
			// A current effect that is not none means an effect is active right now.
			return State.currentEffect.IsNotNone();
		}

		private void EditorSetUp()
		{
			EnsureComponent(slot, out slot, "Effect");
			EnsureComponent(timerText, out timerText, "Timer");
			EnsureComponent(headerText, out headerText, "Hader Text");
			EnsureComponent(nameText, out nameText, "Name");
		}
	}
}
