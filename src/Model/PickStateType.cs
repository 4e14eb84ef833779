/*
 * Kinds of pick state, Effect = 0 through Caravan = 4, as returned by IPickState.Type.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.MapObjects;
using Rendania.Model.Effects;
using Rendania.Model.Configs;

namespace Rendania.Model
{
	public enum PickStateType
	{
		Effect,
		Building,
		Order,
		Newcomers,
		Caravan
	}
}
