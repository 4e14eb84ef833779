/*
 * Pick state contract: an id, how many options it offers and its PickStateType.
 */
using System;

using Sirenix.OdinInspector;
using Sirenix.OdinInspector.Modules.Localization;
using Sirenix.OdinInspector.ValueResolvers.Localization;
using UnityEngine;
using Rendania.MapObjects;
using UnityEngine.Assertions;

namespace Rendania.Model
{
	public interface IPickState
	{
		public int Id { get; }
		public int OptionsAmount { get; }
		public PickStateType Type { get; }
	}
}
