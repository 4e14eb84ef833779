/*
 * Runs the woodcutter HUD button. Left click releases every living camp worker, middle click
 * releases one from the fullest camp, and right click assigns one villager without a profession to
 * the emptiest camp with a free workplace. Assigning sets the processing flag for 0.25 seconds,
 * and during that time all three clicks do nothing. Each frame the icon turns red when one more
 * woodcutter would reach the next hostility level. The tooltip shows the woodcutter and workplace
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Woodcutters {

public class WoodcuttersHUD : GameMB {

	[SerializeField]
	private Image icon;
	[SerializeField]
	private MultiButton button;
	[SerializeField]
	private SimpleTooltipRemoteTrigger tooltipTrigger;

	[Header("Manual Refs"), SerializeField]
	private Sprite redIcon;
	[SerializeField]
	private Sprite greenIcon;

	private bool processing;
	/// <summary>
	/// Races sorted once when the game is ready; those sharing a tag with the camp model come first
	/// and are preferred when picking a villager.
	/// </summary>
	private List<RaceModel> racesOrder;

	private void Start() {
		StartTriggers();
		StartButtons();
		CallWhenGameReady(SetUp);
		SetUpUpdate(SelfUpdate);
	}

	private void SetUp() {
		GetRacesInOrder();
	}

	private void GetRacesInOrder() {
		// OrderByDescending on a bool puts true first, and because the sort is stable, races keep
		// their original order within each group.
		BuildingModel campModel = MB.Settings.Buildings.First(c => c is CampModel);
		racesOrder = GameMB.RacesService.Races
			.OrderByDescending(r => campModel.tags.Any(tag => r.characteristics.Any(c => c.tag == tag)))
			.ToList();
	}

	private void StartTriggers() {
		tooltipTrigger.SetUp(GetTooltipDesc);
	}

	private void StartButtons() {
		button.AddListener(OnClick);
		button.AddRightListener(OnRightClick);
		button.AddMiddleListener(OnMiddleClick);
	}

	private void OnClick() {
		if (processing) {
			return;
		}

		if (CountWoodcutters() <= 0) {
			PlayFailedClickSound();
			return;
		}

		MB.SoundsManager.PlaySoundEffect(MB.Sounds.WoodcuttersHUDLeftClick);
		RemoveAll();
	}

	private void OnRightClick() {
		if (processing) {
			return;
		}

		if (!CanAssaignWorker()) {
			PlayFailedClickSound();
			return;
		}

		MB.SoundsManager.PlaySoundEffect(MB.Sounds.WoodcuttersHUDRightClick);
		AssaignOne(FindBestCamp()).Forget();
	}

	private void OnMiddleClick() {
		if (processing) {
			return;
		}

		if (CountWoodcutters() <= 0) {
			PlayFailedClickSound();
			return;
		}

		MB.SoundsManager.PlaySoundEffect(MB.Sounds.WoodcuttersHUDMiddleClick);
		RemoveOne(FindBestCampToRemove());
	}

	private void RemoveAll() {
		Log.Info("[HUD] Remove all woodcutters");
		foreach (Camp camp in GameMB.BuildingsService.Camps.Values) {
			for (int i = 0; i < camp.Workers.Length; i++) {
				if (!VillagersService.IsAlive(camp.Workers[i])) {
					continue;
				}

				VillagersService.ReleaseFromProfession(
					VillagersService.GetVillager(camp.Workers[i]),
					true
				);
			}
		}

		RefreshTooltip();
	}

	private void RemoveOne(Camp camp) {
		Log.Info("[HUD] Remove one woodcutter");
		for (int i = 0; i < camp.Workers.Length; i++) {
			if (!VillagersService.IsAlive(camp.Workers[i])) {
				continue;
			}

			VillagersService.ReleaseFromProfession(
				VillagersService.GetVillager(camp.Workers[i]),
				true
			);
			// Stops after the first living worker, so at most one worker is released.
			break;
		}

		RefreshTooltip();
	}

	private async UniTaskVoid AssaignOne(Camp camp) {
		processing = true;
		Villager villager = GetBestVillager(camp);
		GameMB.VillagersService.SetProfession(
			villager,
			camp.Profession,
			camp,
			GetFreeWorkplace(camp),
			true
		);
		// Keeps processing set for 0.25 seconds, then refreshes the tooltip and accepts clicks
		// again.
		await Tasks.DelaySec(0.25f, GetDestroyToken(), true);
		RefreshTooltip();
		processing = false;
	}

	private int GetFreeWorkplace(Camp camp) {
		// A zero entry marks a free workplace, and -1 means the camp is full; FindBestCamp relies
		// on this to skip full camps.
		return Array.IndexOf(camp.Workers, 0);
	}

	private Villager GetBestVillager(Camp camp) {
		foreach (RaceModel race in racesOrder) {
			// Takes the first race in racesOrder that has any villager without a profession. If no
			// race has one it throws, so right click checks CanAssaignWorker first.
			if (VillagersService.GetDefaultProfessionAmount(race.Name) > 0) {
				return VillagersService.GetDefaultProfessionVillager(race.Name, camp);
			}
		}

		throw new Exception(
			$"[HUD] Can't find any villager to assaign as woodcutter. Free workers: {VillagersService.GetDefaultProfessionAmount()}"
		);
	}

	private Camp FindBestCamp() {
		// Among camps with a free workplace, picks the one with the fewest workers; for example,
		// camps with 2 and 1 workers yield the one with 1.
		return GameMB.BuildingsService.Camps.Values
			.Where(c => GetFreeWorkplace(c) >= 0)
			.MinBy(c => c.CountWorkers());
	}

	private Camp FindBestCampToRemove() {
		return GameMB.BuildingsService.Camps.Values.MaxBy(c => c.CountWorkers());
	}

	private bool CanAssaignWorker() {
		// Needs at least one villager without a profession, and fewer woodcutters than the total
		// workplaces across all camps.
		return
			VillagersService.GetDefaultProfessionAmount() > 0
		 && CountWoodcutters() < CountWorkplaces();
	}

	private string GetTooltipDesc() {
		return GetText(
			"GameUI_UnassignWoodcuttersButton_Tooltip",
			CountWoodcutters(),
			CountWorkplaces(),
			MB.InputService.GetLMBText(),
			MB.InputService.GetRMBText(),
			MB.InputService.GetMMBText()
		);
	}

	private int CountWoodcutters() {
		return VillagersService.GetProfessionCount(GameMB.Biome.hostility.woodcutterProfession.Name);
	}

	private int CountWorkplaces() {
		return GameMB.BuildingsService.Camps.Values.Sum(c => c.Workplaces.Length);
	}

	private void RefreshTooltip() {
		tooltipTrigger.RefreshTexts();
	}

	private void SelfUpdate() {
		Sprite current = GetCurrentSprite();
		if (icon.sprite != current) {
			icon.sprite = current;
		}
	}

	private Sprite GetCurrentSprite() {
		if (!WillNextWoodcutterRaiseHostilityLevel()) {
			return greenIcon;
		}

		return redIcon;
	}

	private bool WillNextWoodcutterRaiseHostilityLevel() {
		// Example: with 3 points left and 5 points per woodcutter the icon is red; with 10 points
		// left it is green.
		return GameMB.HostilityService.GetPointsLeftToNextLevel()
		 <= GameMB.HostilityService.GetPointsForEachSource(HostilitySource.Woodcutter);
	}

	private void EditorSetUp() {
		this.EnsureComponent(button, out button);
		this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
		this.EnsureComponent(icon, out icon, "Icon");
	}

}

}
