/*
 * Static console helpers that change resolve either globally or for a named race, and that add or
 * remove resolve effects found by name in Settings.resolveEffects. Each name-based method asserts
 * that the name exists before looking it up. Unity assertions run only where UNITY_ASSERTIONS is
 * defined, so elsewhere the lookup proceeds unchecked.
 */
using System;
using Rendania.Model;
using Rendania.Services;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class ResolveRuntimeTools : Serviceable
	{
		public static void ChangeResolve(float amount) { ResolveService.ChangeGlobalResolve(amount); }
		public static void ChangeResolve(string race, float amount) { ResolveService.ChangeRaceResolve(race, amount); }

		public static void AddResolveEffect(string name) {
			Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");
			ResolveService.AddGlobalEffect(Settings.GetResolveEffect(name));
		}

		/// <summary>
		/// Each pick is independent, so the same effect can be drawn more than once; an amount of
		/// zero or less adds nothing.
		/// </summary>
		public static void AddRandomResolveEffect(int amount = 1) {
			for (int i = 0; i < amount; i++) ResolveService.AddGlobalEffect(Settings.resolveEffects.RandomElement());
		}

		public static void RemoveResolveEffect(string name) {
			Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");
			ResolveService.RemoveGlobalEffect(Settings.GetResolveEffect(name));
		}

		public static void AddRaceResolveEffect(string name, string race) {
			Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");
			ResolveService.AddRaceEffect(race, Settings.GetResolveEffect(name));
		}

		public static void RemoveRaceResolveEffect(string name, string race) {
			Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");
			ResolveService.RemoveRaceEffect(race, Settings.GetResolveEffect(name));
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name match.
		/// </summary>
		private static bool IsValidEffect(string name) { return Array.Find(Settings.resolveEffects, g => g.Name == name) != null; }

		/// <summary>
		/// Builds a header plus one name per line, for example "Effects:\nA\nB"; with no effects
		/// only the header is returned.
		/// </summary>
		public static string ListEffects() {
			string output = "Effects:";
			foreach (ResolveEffectModel model in Settings.resolveEffects) output += "\n" + model.Name;
			return output;
		}
	}
}
