/*
 * Console helpers that list, spawn, expel and kill villagers. Assertions check race or profession
 * names and counts before each action. Kills are recorded as VillagerLossType.Death with "Command"
 * as the reason, and the by-id path logs an error for unknown ids instead of asserting.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class VillagerRuntimeTools : Serviceable
	{
		public static string ListVillagers() {
			string list = "Population:";
			foreach (Villager villager in VillagersService.Villagers.Values) {
				list += $"\n{villager}";
			}

			return list;
		}

		public static void Spawn(string race, int amount = 1) {
			Assert.IsTrue(IsValidRace(race), $"{race} does not exist in settings!");
			Assert.IsTrue(amount > 0, "For removing villagers use villager.kill or villager.killByIds!");

			// Villagers are spawned one at a time, each from the same race model.
			for (int i = 0; i < amount; i++) VillagersService.SpawnNewVillager(Settings.GetRace(race));
		}

		public static void ForceToLeave(string race, int amount = 1) {
			Assert.IsTrue(IsValidRace(race), $"{race} does not exist in settings!");
			// Only the upper bound is asserted, so an amount of zero or less removes nobody.
			Assert.IsTrue(VillagersService.GetRaceAmount(race) >= amount, $"There are only {VillagersService.GetRaceAmount(race)} specimen!");

			// Each call expels one villager of the race; ResolveService decides which one leaves.
			for (int i = 0; i < amount; i++) ResolveService.Leave(race);
		}

		public static void KillVillagers(int amount = 1) {
			// The count check runs before the sign check, so a negative amount passes the first
			// assertion.
			Assert.IsTrue(VillagersService.VillagerCount >= amount, $"There are only {VillagersService.VillagerCount} villagers!");
			Assert.IsTrue(amount > 0, "For adding villagers use villager.spawn!");

			VillagersService.KillVillagers(amount, VillagerLossType.Death, "Command");
		}

		public static void KillVillagersByIds(params int[] ids) {
			foreach (int id in ids) KillVillagerById(id);
		}

		public static void KillVillagersByProfession(string profession, int amount = 1) {
			Assert.IsTrue(IsValidProfession(profession), $"{profession} does not exist in settings");
			Assert.IsTrue(VillagersService.GetProfessionCount(profession) >= amount, $"There are only {VillagersService.GetProfessionCount(profession)} {profession}");

			// Walks indices from amount-1 down to 0, so removing the entry at the current index
			// would not shift the entries still to be visited.
			for (int i = amount - 1; i >= 0; i--) {
				VillagersService.Professions[profession][i].Die(VillagerLossType.Death, "Command", true);
			}
		}

		/// <summary>
		/// Spawns exactly one villager for each race that is not yet revealed; revealed races get
		/// none.
		/// </summary>
		public static void FillAllRaces() {
			foreach (RaceModel model in RacesService.Races) {
				if (!RacesService.IsRevealed(model)) VillagersService.SpawnNewVillager(model);
			}
		}

		private static void KillVillagerById(int id) {
			// An unknown id logs an error and returns, so the remaining ids in KillVillagersByIds
			// are still processed.
			if (!VillagersService.Villagers.ContainsKey(id)) {
				UnityEngine.Debug.LogError($"Can't find villager {id}");
				return;
			}

			VillagersService.Villagers[id].Die(VillagerLossType.Death, "Command", true);
		}

		/// <summary>
		/// Races are validated against RacesService.Races, while professions are validated against
		/// Settings.Professions.
		/// </summary>
		private static bool IsValidRace(string raceName) { return Array.Exists(RacesService.Races, g => g.Name == raceName); }
		private static bool IsValidProfession(string profession) { return Array.Exists(Settings.Professions, p => p.Name == profession); }
	}
}
