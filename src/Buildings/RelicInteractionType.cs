/*
 * Two-value enum for relic interactions, naming a relic panel or a trader panel; RelicPanel is the
 * default value 0.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

using Rendania.Model;
using Rendania.MapObjects;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Model.Effects;
using Rendania.Effects;
using Rendania.Model.UI;
using Rendania.Controller;
using Rendania.Traits;
using Rendania.Tile;
using Rendania.WorldMap.UI;

namespace Rendania.Buildings
{
	public enum RelicInteractionType
	{
		RelicPanel,
		TraderPanel
	}
}
