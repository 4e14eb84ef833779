/*
 * Read-only view of a seasonal effect: its type, names, text, icon, season, polarity, custom-mode
 * flag and hostility level.
 */
using UnityEngine;

namespace Rendania.Model
{
	public interface ISeasonalEffectModel
	{
		public SeasonEffectType Type { get; }
		public string Name { get; }
		public bool IsPositive { get; }
		public bool IsInCustomMode { get; }
		public int HostilityLevel { get; }
		public string DisplayName { get; }
		public string Description { get; }
		public Sprite Icon { get; }
		public Season Season { get; }
	}
}
