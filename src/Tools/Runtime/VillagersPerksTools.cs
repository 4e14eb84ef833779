/*
 * Console helpers that grant villager perks defined in Settings: a named perk to a random villager
 * or one chosen by id, or a random perk to a random villager. Assertions check the perk name, that
 * at least one villager is alive and, for the id path, that the id exists. Each grant records the
 * perk name in the villager's state before applying the model's effect.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class VillagersPerksTools : Serviceable
	{
		/// <summary>
		/// One perk name per line after the header.
		/// </summary>
		public static string ListRewards() {
			string output = "Villagers Perks:";
			foreach (VillagerPerkModel model in Settings.villagersPerks) output += "\n" + model.Name;
			return output;
		}

		public static void AddPerkToRandomVillager(string name) {
			Assert.IsTrue(IsValidModel(name), $"{name} does not exist in settings!");
			Assert.IsTrue(VillagersService.VillagerCount > 0, "No villager is alive!");
			Apply(Settings.GetVillagerPerk(name), VillagersService.Villagers.Values.RandomElement());
		}

		public static void AddPerkToVillagerById(string name, int villagerId) {
			Assert.IsTrue(IsValidModel(name), $"{name} does not exist in settings!");
			Assert.IsTrue(VillagersService.VillagerCount > 0, "No villager is alive!");
			Assert.IsTrue(VillagersService.Villagers.ContainsKey(villagerId), $"No villager with id: {villagerId}");

			Apply(Settings.GetVillagerPerk(name), VillagersService.GetVillager(villagerId));
		}

		public static void AddRandomPerkToRandomVillager() {
			Assert.IsTrue(VillagersService.VillagerCount > 0, "No villager is alive!");
			Apply(Settings.villagersPerks.RandomElement(), VillagersService.Villagers.Values.RandomElement());
		}

		/// <summary>
		/// Nothing here checks whether the villager already has the perk, so granting it again
		/// records and applies it again.
		/// </summary>
		private static void Apply(VillagerPerkModel model, Villager villager) {
			villager.state.perks.otherPerks.Add(model.Name);
			model.Apply(villager);
		}

		/// <summary>
		/// Exact, case-sensitive name match over Settings.villagersPerks.
		/// </summary>
		private static bool IsValidModel(string name) { return Array.Find(Settings.villagersPerks, g => g.Name == name) != null; }
	}
}
