/*
 * Console helpers that list trader names from Settings, force an arrival of any trader or a named
 * one, force a departure through TradeService, and read the city score.
 */
using Rendania.Model;
using Rendania.Model.Trade;
using Rendania.Services;
using Rendania.Traders;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class TraderRuntimeTools : Serviceable
	{
		public static string ListTraders() {
			string output = "Traders:";
			foreach (TraderModel model in Settings.traders) output += "\n" + model.Name;
			return output;
		}

		public static void ForceTraderArrival() { TradeService.DebugTraderArrival(); }
		/// <summary>
		/// The name is not validated here and goes straight to Settings.GetTrader.
		/// </summary>
		public static void ForceTraderArrival(string name) { TradeService.DebugTraderArrival(Settings.GetTrader(name)); }

		public static void ForceTraderDeparture() { TradeService.ForceTraderDeparture(); }

		public static int GetCityScore() => ProgressScoreService.GetScore();
	}
}
