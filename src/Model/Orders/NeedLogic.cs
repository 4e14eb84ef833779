/*
 * Holds the shared picking rules for orders about a single need. Subclasses supply their own
 * progress tracking.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

public abstract class NeedLogic : OrderLogic
{
	[Header("Conditions")]
	public bool onlyIfBuildingUnlocked = true;

	public NeedModel need;

	public int amount;

	public bool onlyIfBuildingAvailable;

	public override bool CanBePicked()
	{
		// An order is offered only when a serving building is plausible and at least one revealed
		// race has the need.
		if (HasMatchingBuilding())
		{
			return HasMatchingRace();
		}
		return false;
	}

	/// <summary>
	/// Passes outright when there are no hearths or the first hearth can already serve the need.
	/// Otherwise each enabled flag adds a check for an institution that serves the need, either in
	/// the game content (available) or in the meta-unlocked building names (unlocked).
	/// </summary>
	private bool HasMatchingBuilding()
	{
		if (Serviceable.BuildingsService.Hearths.Count == 0)
		{
			return true;
		}
		if (Serviceable.BuildingsService.Hearths.Values.First().CanServe(need))
		{
			return true;
		}
		if (onlyIfBuildingAvailable && !IsBuildingAvailable())
		{
			return false;
		}
		if (onlyIfBuildingUnlocked && !IsBuildingUnlocked())
		{
			return false;
		}
		return true;
	}

	private bool HasMatchingRace()
	{
		return Serviceable.RacesService.ReaveledRaces.Any((RaceModel r) => r.HasNeed(need));
	}

	private bool IsBuildingAvailable()
	{
		foreach (BuildingModel building in Serviceable.GameContentService.Buildings.Value)
		{
			if (building is InstitutionModel institutionModel && institutionModel.CanServe(need))
			{
				return true;
			}
		}
		return false;
	}

	private bool IsBuildingUnlocked()
	{
		foreach (string buildingName in Serviceable.MetaStateService.Content.buildings)
		{
			if (Serviceable.Settings.GetBuilding(buildingName) is InstitutionModel institutionModel && institutionModel.CanServe(need))
			{
				return true;
			}
		}
		return false;
	}
}
