/*
 * Terrain kinds in steps of ten starting at None = 10, so default(FieldType), which is 0, matches
 * no named member.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Model.Effects;
using Rendania.Services.Analytics;
using Rendania.Controller.Generator;
using WorldState = Rendania.WorldMap.WorldState;
using static Rendania.WorldMap.WorldMapHostile;
using Sirenix.OdinInspector;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using Steamworks;
using Rendania.Model.Configs;

namespace Rendania.Model
{
	public enum FieldType
	{
		None = 10,
		Sand = 20,
		Water = 30,
		Grass = 40,
		Ruins = 50
	}
}
