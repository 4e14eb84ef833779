/*
 * Enums for building tag icon placement, camp modes, danger levels and engine types; several
 * members are aliases that share one underlying value.
 */
using UnityEngine;
using Sirenix.OdinInspector;

using UniRx;

using Rendania.Model;
using Rendania.Model.State;
using Rendania.View;
using Rendania.Controller;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model.Configs;
using Rendania.Model.Effects;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.Services.Analytics;
using Rendania.WorldMap;
using Rendania.Traits;
using Rendania.Tile;
using Rendania.WorldMap.UI;

namespace Rendania.Buildings
{
	public enum BuildingTagIconPosition
	{
		None,
		Left,
		Right
	}

	public enum CampMode
	{
		None,
		/// <summary>
		/// All is an alias of None, so both are 0 and compare equal; printing the value cannot tell
		/// them apart.
		/// </summary>
		All = None,
		OnlyMarked,
		NoGlades,
		OnlyMarkedGlades,
		NoGladesAndOnlyMarked
	}

	public enum DangerLevel
	{
		None,
		/// <summary>
		/// Regular and LowDanger equal None (0). Aliases don't advance the count, so Negative is 1,
		/// Dangerous 2 and Forbidden 3.
		/// </summary>
		Regular = None, LowDanger = None,
		Negative,
		NegativeOrDangerousAttention = Negative,
		Dangerous,
		HighDanger = Dangerous, DangerousBuilding = Dangerous,
		Forbidden
	}

	public enum EngineType
	{
		Active,
		Passive
	}
}
