/*
 * Console helpers for the world map and meta layer. They add meta currencies, end the cycle,
 * randomize embark conditions, and place world events, modifiers and towns at integer coordinates.
 * They also raise the modifier-reward and seal-fragment counters and regenerate the world from a
 * seed. The placement helpers write into WorldStateService state keyed by position and then emit
 * MapDebugRefreshRequested.
 */
using Rendania.Buildings.Orders;
using Rendania.MVC.View;
using Rendania.Orders;
using Rendania.Services;
using Rendania.WorldMap;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class WorldMapRuntimeTools : Serviceable
	{
		public static void AddResources(string name, int amount) {
			Assert.IsTrue(Settings.ContainsMetaCurrency(name), $"{name} meta currency does not exist in settings!");
			MetaEconomyService.Add(new(name, amount));
		}

		public static void AddAllResources() {
			foreach (var model in Settings.metaCurrencies) {
				// Every meta currency defined in Settings receives the same fixed amount, 777.
				MetaEconomyService.Add(new(model.Name, 777));
			}
		}

		public static void Finish() { WorldCalendarService.ForceCycleEnd(true); }

		public static void RandomizeEmbark() { MetaStateService.RandomizeGameConditions(); }

		public static void SpawnWorldEvent(int x, int y, int z, string model) {
			Vector3Int pos = new(x, y, z);
			// The state is keyed by the same position it stores in its field member.
			WorldStateService.WorldEvents.Add(pos, CreateNewEventState(pos, model));
			WorldBlackboardService.MapDebugRefreshRequested.OnNext();
		}

		private static WorldEventState CreateNewEventState(Vector3Int field, string model) { return new() { field = field, model = model }; }

		public static void SpawnWorldModifier(int x, int y, int z, string model) {
			Vector3Int pos = new(x, y, z);
			WorldStateService.Modifiers.Add(pos, CreateNewModifierState(pos, model));
			WorldBlackboardService.MapDebugRefreshRequested.OnNext();
		}

		public static void SetWorldSaveCode(string newCode) { MetaStateService.SavesSupport.worldSupportCode = newCode; }

		private static WorldModifierState CreateNewModifierState(Vector3Int field, string model) { return new() { field = field, model = model }; }

		public static void SpawnTown(int x, int y, int z) {
			// The field is turned into a city with fixed arguments of 10 and 10.
			WorldMapService.GetField(new(x, y, z)).SetAsCity(10, 10);
			WorldBlackboardService.MapDebugRefreshRequested.OnNext();
		}

		public static void AddModifiersRewards(int amount) {
			WorldStateService.Cycle.modifierRewardsToCollect += amount;
			// The counter rises in every case, but the popup is requested only while a
			// WorldController exists.
			if (WorldController != null) WorldBlackboardService.ModifiersRewardsPopupRequested.OnNext();
		}

		public static void AddSealFragments(int amount) {
			// The current and total counters both change, so a negative amount lowers both.
			WorldStateService.Cycle.sealFragments += amount;
			WorldStateService.Cycle.totalSealFragments += amount;
		}

		public static void Generate(int seed) {
			// The seed must be stored before the new cycle is forced, since the cycle is generated
			// inside that call.
			Build.debugWorldSeed = seed;

			WorldMapService.DebugForceNewCycle();
		}
	}
}
