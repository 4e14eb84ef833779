/*
 * Serializable record of one score entry: its label, tooltip text, scaled points and unit count
 * (zero for flat bonuses).
 */
using System;

namespace Rendania.View.HUD.Result
{
	[Serializable]
	public class ScoreData
	{
		public string label;
		public string tooltip;
		public int points;
		public int amount;
	}
}
