/*
 * Shows one worker's activity in a building panel as a status icon, an optional good, and an
 * optional progress bar. Subclasses call SetUp with the villager id and then one of the Show
 * methods. Each Show method sets the icon and tooltip source through SetStatus and toggles the
 * three elements through SwitchElements. The tooltip text is read only when it is asked for,
 * through the stored delegate. A separate path pulls a pooled finish effect and a sound, chosen by
 * the production multiplier.
 */
using Rendania.Characters;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.View.HUD;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public abstract class BuildingProductionSlot : GameMB
	{
		[SerializeField] private GoodSlot goodSlot;
		[SerializeField] private Image progressBar;
		[SerializeField] private Image statusIcon;
		[SerializeField] private SimpleTooltipRemoteTrigger statusTooltipTrigger;

		/// <summary>
		/// This is set by SetStatus and read lazily by the tooltip, so the text is built when the
		/// tooltip is shown and not when the status is set.
		/// </summary>
		private Func<string> statusDescSource;
		protected Villager villager;

		private void Start()
		{
			StartTooltipTrigger();
		}

		protected void SetUp(int villagerId)
		{
			villager = GameMB.VillagersService.GetVillager(villagerId);
		}

		private void StartTooltipTrigger()
		{
			statusTooltipTrigger.SetUp(GetStatusDesc);
			// The trigger stays disabled until the first SetStatus assigns a description source.
			statusTooltipTrigger.enabled = false;
		}

		public void Hide()
		{
			SwitchElements(good: false, bar: false, status: false);
		}

		private string GetStatusDesc() => statusDescSource.Invoke();

		protected bool IsFulfillngNeeds()
		{
			// Needs take priority: subclasses check this before showing work states.
			return villager.needsBrain.IsAboutToFulfillNeed();
		}
		
		protected void ShowFulfillingNeeds()
		{
			// Only the GoingToProvider and Consuming phases are handled. Any other phase throws.
			switch (villager.state.needPhase)
			{
				case VillagerNeedsBrain.NeedPhase.GoingToProvider:
					ShowSimpleMoving(GetNeedMovingDesc);
					break;
				case VillagerNeedsBrain.NeedPhase.Consuming:
					ShowNeedConsuming(GetNeedConsumingDesc);
					break;
				default:
					throw new NotImplementedException(villager.state.needPhase.ToString());
			}
		}
		
		protected void ShowSimpleMoving(Func<string> descSource)
		{
			SetStatus(Prefabs.villagerMovingIcon, descSource);
			SwitchElements(good: false, bar: false, status: true);
		}
		
		protected void ShowTransportingGood(Good good, Func<string> descSource)
		{
			SetStatus(Prefabs.villagerTransportingIcon, descSource);
			SetGood(good);
			SwitchElements(good: true, bar: false, status: true);
		}

		private void ShowNeedConsuming(Func<string> descSource)
		{
			SetStatus(Prefabs.villagerBreakIcon, descSource);
			SwitchElements(good: false, bar: false, status: true);
		}

		protected void ShowWorking(Func<string> descSource)
		{
			SetStatus(Prefabs.villagerProductionIcon, descSource);
			SwitchElements(good: false, bar: false, status: true);
		}

		/// <summary>
		/// The progress value goes straight into the Image fillAmount.
		/// </summary>
		protected void ShowWorking(float progress, Func<string> descSource)
		{
			SetStatus(Prefabs.villagerProductionIcon, descSource);
			SetBar(progress);
			SwitchElements(good: false, bar: true, status: true);
		}

		protected void ShowWorkingFire(float progress, Func<string> descSource)
		{
			SetStatus(Prefabs.villagerFireIcon, descSource);
			SetBar(progress);
			SwitchElements(good: false, bar: true, status: true);
		}

		protected void ShowProduction(Good good, float progress, Func<string> descSource)
		{
			SetStatus(Prefabs.villagerProductionIcon, descSource);
			SetGood(good);
			SetBar(progress);
			SwitchElements(good: true, bar: true, status: true);
		}

		protected void ShowIdling()
		{
			// A villager that is still working, but matched no state the subclass shows, is hidden
			// instead of being shown as idle.
			if (!ShouldShowAsIdle())
			{
				Hide();
				return;
			}
			
			SetStatus(Prefabs.villagerIdleIcon, GetIdlingDesc);
			SwitchElements(good: false, bar: false, status: true);
		}

		private void SwitchElements(bool good, bool bar, bool status)
		{
			goodSlot.SetActive(good);
			progressBar.SetActive(bar);
			statusIcon.SetActive(status);
		}

		private void SetGood(Good good) => goodSlot.SetUp(good);

		private void SetStatus(Sprite icon, Func<string> descSource)
		{
			statusTooltipTrigger.enabled = true;
			statusDescSource = descSource;
			statusIcon.sprite = icon;
		}

		private void SetBar(float progress) => progressBar.fillAmount = progress;

		private bool ShouldShowAsIdle()
		{
			return !villager.IsWorking();
		}

		private string GetIdlingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Idling_Desc");
		}
		
		private string GetNeedMovingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_NeedMoving_Desc");
		}

		private string GetNeedConsumingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_NeedConsuming_Desc");
		}

		protected string GetStoringDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Storing_Desc");
		}
		
		protected string GetMovingToStoreDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingToStore_Desc");
		}
		
		protected string GetMovingForIngredientsDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingForIngredients_Desc");
		}
		
		protected string GetMovingWithIngredientsDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingWithIngredients_Desc");
		}

		protected string GetMovingToProduceDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingToProduce_Desc");
		}

		protected string GetGatheringDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Gathering_Desc");
		}

		protected string GetMovingToResourceDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingToResource_Desc");
		}
		
		protected string GetMovingBackWithResourceDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingWithResource_Desc");
		}

		protected string GetProducingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Producing_Desc");
		}
		
		protected string GetInvestigatingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Investigating_Desc");
		}

		protected string GetMovingToFieldDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_MovingToProduce_Desc");
		}
		
		protected string GetPlantingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Planting_Desc");
		}
		
		protected string GetHarvestingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Harvesting_Desc");
		}
		
		protected string GetPlowingDesc()
		{
			return GetText("GameUI_ProductionSlot_Tooltip_Plowing_Desc");
		}

		public void ShowProductionFinished(int multiplier)
		{
			// The multiplier selects both the prefab and the sound. For example, 0 gives the
			// "none" pair, 1 gives the default pair, and 3 (or any other value) gives the "extra"
			// pair.
			ShowProductionFinishedEffect(multiplier, GetProductionFinishedEffectPrefab(multiplier), GetProductionFinishedSound(multiplier));
		}

		private void ShowProductionFinishedEffect(int multiplier, BuildingProductionFinishedEffect prefab, SoundModel sound)
		{
			// The effect is parented under this slot, and the prefab is passed along so the effect
			// can return itself to the same pool.
			PoolService.Get(prefab, transform).Show(multiplier, sound, prefab);
		}

		private SoundModel GetProductionFinishedSound(int multiplier)
		{
			if (multiplier == 0)
				return MB.Sounds.ProductionFinishedNone;
			
			return multiplier == 1 
				? MB.Sounds.ProductionFinishedDefault 
				: MB.Sounds.ProductionFinishedExtra;
		}

		private BuildingProductionFinishedEffect GetProductionFinishedEffectPrefab(int multiplier)
		{
			if (multiplier == 0)
				return GamePrefabs.noProductionSlotEffect;
			
			return multiplier == 1 
				? GamePrefabs.defaultProductionSlotEffect 
				: GamePrefabs.extraProductionSlotEffect;
		}

		/// ----

		protected virtual void EditorSetUp()
		{
			this.EnsureComponent(ref goodSlot, name: "Good");
			this.EnsureComponent(ref statusIcon, name: "StatusIcon");
			this.EnsureComponent(ref progressBar, name: "ProgressBar");
			this.EnsureComponent(ref statusTooltipTrigger, name: "StatusIcon");
		}
	}
}
