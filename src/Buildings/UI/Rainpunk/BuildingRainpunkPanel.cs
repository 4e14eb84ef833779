/*
 * Drives a workshop's rainpunk panel, which has two views. The locked view has an unlock button
 * priced from the model. The unlocked view has engine gauges, water type icons, a water level bar
 * and a blight bar. SetUp binds the workshop, builds the slots and calls Update once; after that
 * Unity calls Update each frame, which refreshes either the unlock button's availability or the
 * bars. The stop button zeroes each engine's requested level, and Hide and SetActivation lock and
 * release the ActivationLock keyed by this panel.
 */
using Rendania.Buildings.UI;
using Rendania.View;
using Rendania.View.HUD;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Rainpunk
{
	public class BuildingRainpunkPanel : GameMB
	{
		[SerializeField] private GameObject mainContent;
		[SerializeField] private GameObject lockedContent;
		[SerializeField] private ActivationLock activation;
		[SerializeField] private WaterTankBar tankBar;
		[SerializeField] private ImageSmoothAnimator blightBar;
		[SerializeField] private Image waterBar;
		[SerializeField] private Button stopButton;
		[SerializeField] private Button unlockButton;
		[SerializeField] private TMP_Text unlockCounter;
		[SerializeField] private GoodSlot waterSlot;
		[SerializeField] private SimpleTooltipRemoteTrigger blightBarTrigger;
		[SerializeField] private GoodTooltipTrigger unlockButtonTooltipTrigger;
		[SerializeField] private List<EnginePanel> engineSlots;
		[SerializeField] private List<WaterTypeSlot> waterSlots;

		private Workshop workshop;


		private void Start()
		{
			StartButtons();
			StartTriggers();
		}


		private void StartButtons()
		{
			stopButton.AddCallback(OnStopClicked);
			unlockButton.AddCallback(Unlock);
		}


		private void StartTriggers()
		{
			blightBarTrigger.SetUp(GetBlightBarTooltipHeader, GetBlightBarTooltipDesc);
		}


		public void SetUp(Workshop workshop)
		{
			this.workshop = workshop;

			SetUpUnlockPrice();
			// Chooses the view here. Afterwards only Update and Unlock change it, and both switch
			// only to the main view.
			SwitchContent(IsUnlocked());
			SetUpEngines();
			SetUpWater();
			SetUpWaterSlot();
			SetUpUnlockButtonTooltipTrigger();
			// Runs the per-frame refresh at once, so the bars and the unlock button are correct
			// before the next frame.
			Update();
			SetActivation();
		}


		private void SetUpWater()
		{
			foreach (var slot in waterSlots)
				slot.SetUp(workshop.model.Water);
		}


		private void SetUpWaterSlot()
		{
			waterSlot.SetUp(workshop.model.Water.ToGood());
			waterBar.color = workshop.model.Water.color;
		}


		private void SetUpEngines()
		{
			int index = 0;
			foreach (var engine in workshop.model.rainpunk.engines)
				GetOrCreate(engineSlots, index)
					.SetUp(workshop, workshop.state.engines[index++], engine);

			HideRest(engineSlots, index);
		}


		private void SetUpUnlockPrice()
		{
			unlockCounter.text = GetText("GameUI_RainpunkPanel_UnlockButton",
				workshop.model.rainpunk.unlockPrice.ToIconString());
		}


		private void SwitchContent(bool isMain)
		{
			lockedContent.SetActive(!isMain);
			mainContent.SetActive(isMain);
		}


		private void Update()
		{
			if (!IsUnlocked())
			{
				UpdateLockedContent();
				return;
			}

			SwitchContent(IsUnlocked());
			SetUpBlightBar();
			SetUpWaterBar();
			SetUpTankBar();
		}


		private void UpdateLockedContent()
		{
			// The unlock button is interactable only while main storage holds the unlock price.
			unlockButton.interactable = StorageService.Main.IsAvailable(workshop.model.rainpunk.unlockPrice);
		}


		private void SetUpBlightBar()
		{
			blightBar.UpdateValue(GetBlightBar());
		}


		private float GetBlightBar()
		{
			// Outside blight conditions the bar shows empty.
			if (!ConditionsService.IsBlightActive())
				return 0;

			// waterUsed divided by the water needed per cyst; for example, 15 used with 20 per
			// cyst gives 0.75.
			return (float)workshop.state.waterUsed / RainpunkService.GetWaterPerCysts();
		}


		private void SetUpTankBar()
		{
			tankBar.SetUp(workshop.model.Water);
		}


		private void SetUpWaterBar()
		{
			// waterLeft is used directly as the fill amount, which the Image treats as a 0–1
			// fraction.
			waterBar.fillAmount = workshop.state.waterLeft;
		}


		private void SetUpUnlockButtonTooltipTrigger()
		{
			unlockButtonTooltipTrigger.SetUp(workshop.model.rainpunk.unlockPrice.ToGood());
		}


		private void SetActivation()
		{
			activation.Release(this);
		}


		private void OnStopClicked()
		{
			// With no requested pressure there is nothing to stop, so the click only plays the
			// failure sound.
			if (GetRequestedPressure() <= 0)
			{
				PlayFailedClickSound();
				return;
			}
			foreach (var engine in workshop.state.engines)
				engine.requestedLevel = 0;

			SoundsManager.PlaySoundEffect(Sounds.RainpunkStopButton);
		}


		private void Unlock()
		{
			// Switches to the main view at once; the next Update fills in its bars.
			workshop.UnlockRainpunk();
			SoundsManager.PlaySoundEffect(Sounds.RainpunkUnlock);
			SwitchContent(true);
		}


		private bool IsUnlocked()
		{
			return workshop.state.rainpunkUnlocked;
		}


		private int GetRequestedPressure()
		{
			return workshop.GetRequestedPressure();
		}


		private string GetBlightBarTooltipHeader()
		{
			return GetText("GameUI_RainpunkPanel_BlightBar_Tooltip_Header");
		}


		private string GetBlightBarTooltipDesc()
		{
			// Uses one text while water is not spawning blight; otherwise the text is filled with
			// water per cyst, water used and water per cyst again.
			if (!RainpunkService.IsWaterSpawningBlight())
				return GetText("GameUI_RainpunkPanel_BlightBar_Tooltip_LowDiff_Desc");

			return GetText("GameUI_RainpunkPanel_BlightBar_Tooltip_Desc",
				RainpunkService.GetWaterPerCysts(),
				workshop.state.waterUsed,
				RainpunkService.GetWaterPerCysts());
		}


		public void Hide()
		{
			activation.Lock(this);
		}


		protected virtual void EditorSetUp()
		{
			EnsureComponent(activation, out activation);
			EnsureComponent(tankBar, out tankBar, "Active/TankBar");
			EnsureComponent(blightBarTrigger, out blightBarTrigger, "Active/BlightBar");
			EnsureComponent(unlockButton, out unlockButton, "Locked/Button");
			EnsureComponent(unlockButtonTooltipTrigger, out unlockButtonTooltipTrigger, "Locked/Button");
			EnsureArray(engineSlots, out engineSlots);
			EnsureArray(waterSlots, out waterSlots);
		}

	}
}
