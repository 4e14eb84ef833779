/*
 * Deposit size kinds valued 0 to 2 in declaration order: Small, Large, Gigantic.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Effects;
using Rendania.MapObjects;
using Rendania.Model.Effects;

namespace Rendania.Model
{
	public enum DepositType
	{
		Small,
		Large,
		Gigantic
	}
}
