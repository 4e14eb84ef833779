/*
 * Controls one rainpunk engine gauge. A left click raises the engine state's requested level up to
 * the model's maximum, and a right click lowers it to zero; each plays a sound, or a failure sound
 * at the limit. SetUp binds the workshop, the engine state and the engine model, then calls
 * Update, which Unity also calls each frame. Update redraws the bar color, the current-level bar,
 * the requested-level gauge rotation, one perk slot per model level and the label. The label and
 * the usage tooltip are optional and are skipped when not assigned.
 */
using Rendania.View;
using Rendania.View.HUD;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Rainpunk
{
	public class EnginePanel : GameMB
	{
		[SerializeField] private MultiButton pressureButton;
		[SerializeField] private Image barFill;

		[SerializeField] private ImageSmoothAnimator pressureBar;
		[SerializeField] private UIRotationSmoothAnimator pressureGaugeToRotate;
		[Header("Optional")]
		[SerializeField] private TMP_Text labelText;
		[SerializeField] private SimpleTooltipRemoteTrigger usageTooltipTrigger;
		[SerializeField] private List<RainpunkPerkSlot> perksSlots;

		[Header("Settings")]

		private Workshop workshop;
		private RainpunkEngineState state;
		private RainpunkEngineModel model;

		/// <summary>
		/// Read through state on every access rather than cached, so each frame shows the current
		/// values.
		/// </summary>
		private float Level => state.level;
		private float RequestedLevel => state.requestedLevel;
		private float MaxLevel => model.maxLevel;


		private void Start()
		{
			StartButtons();
			StartTriggers();
		}


		private void StartButtons()
		{
			pressureButton.AddListener(OnPressureLMB);
			pressureButton.AddRightListener(OnPressureRMB);
		}


		private void StartTriggers()
		{
			if (usageTooltipTrigger != null)
				usageTooltipTrigger.SetUp(GetUsageTooltipDesc);
		}


		public void SetUp(Workshop workshop, RainpunkEngineState state, RainpunkEngineModel model)
		{
			this.workshop = workshop;
			this.state = state;
			this.model = model;

			Update();
		}


		private void Update()
		{
			SetUpBarFill();
			SetUpPressureBar();
			// Perk slots are refilled every frame, one per entry in model.levels.
			SetUpPerks();
			SetGaugeRoation();
			SetUpLabel();
		}


		private void SetUpBarFill()
		{
			barFill.color = workshop.GetWaterType().color;
		}


		private void SetUpPressureBar()
		{
			pressureBar.UpdateValue(GetPressureRate());
		}


		private void SetUpLabel()
		{
			if (labelText == null)
				return;

			labelText.text = GetText(model.counterText.key, Level, MaxLevel);
		}


		private void SetGaugeRoation()
		{
			pressureGaugeToRotate.UpdateValue(GetRequestedPressureRate());
		}


		private void SetUpPerks()
		{
			int index = 0;
			foreach (var perk in model.levels)
				GetOrCreate(perksSlots, index++)
					.SetUp(perk, workshop);
			HideRest(perksSlots, index);
		}


		private void OnPressureLMB()
		{
			// The requested level is capped at MaxLevel. For example, with a maximum of 3, a click
			// at 3 only plays the failure sound.
			if (RequestedLevel >= MaxLevel)
			{
				PlayFailedClickSound();
				return;
			}

			state.requestedLevel++;
			PlayUpSound();
		}


		private void OnPressureRMB()
		{
			if (RequestedLevel <= 0)
			{
				PlayFailedClickSound();
				return;
			}

			state.requestedLevel--;
			PlayDownSound();
		}


		private void PlayUpSound()
		{
			// When upSound is null, GetNext is skipped and null is passed to the sound manager.
			SoundsManager.PlaySoundEffect(model.upSound?.GetNext());
		}


		private void PlayDownSound()
		{
			SoundsManager.PlaySoundEffect(model.downSound?.GetNext());
		}


		private float GetPressureRate()
		{
			// Level divided by MaxLevel and clamped to 0–1; for example, 2 of 4 gives 0.5.
			return Mathf.Clamp01((float)Level / MaxLevel);
		}


		private float GetRequestedPressureRate()
		{
			return Mathf.Clamp01((float)RequestedLevel / MaxLevel);
		}


		private string GetUsageTooltipDesc()
		{
			// waterPerSec times 60 gives a per-minute rate rounded to one decimal; for example,
			// 0.25 per second shows 15.
			return GetText(model.usageText.key, (model.waterPerSec * 60).RoundTo(1));
		}


		protected virtual void EditorSetUp()
		{
			EnsureComponent(pressureBar, out pressureBar, "Mask/Bar");
			EnsureComponent(barFill, out barFill, "Bar");
			EnsureComponent(pressureButton, out pressureButton, "ToRotate");
			EnsureComponent(pressureGaugeToRotate, out pressureGaugeToRotate, "ToRotate");
			EnsureComponent(labelText, out labelText, "Label/Text");
			EnsureComponent(usageTooltipTrigger, out usageTooltipTrigger, "Label");
			EnsureArray(perksSlots, out perksSlots);
		}
	}
}
