/*
 * Order objective tracking how many buildings of one model, or of any listed substitute, currently
 * exist. InitState recounts from the buildings service. After that, BuildingFinished and
 * BuildingRemoved move the count by one per matching event, so it can fall back under the target.
 * Picking is gated like the construction order: optional unlock checks, then the fitness service.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class BuildingOwningLogic : OrderLogic
	{
		public BuildingModel building;

		public int amount;

		[AllowedNull]
		public BuildingModel[] substitutes = new BuildingModel[0];

		[Header("Conditions")]
		public bool onlyIfBuildingUnlocked = true;

		public bool onlyIfBuildingAvailable;

		public override OrderLogicType Type => OrderLogicType.BuildingOwning;

		public override bool Timed => false;

		public override Sprite Icon => building?.icon;

		public override Sprite TypeIcon => null;

		public override string DisplayName => building.displayName.Text;

		public override string Description => building.Description;

		public override string GetAmountText()
		{
			return amount.ToString();
		}

		public override string GetAmountText(ObjectiveState state)
		{
			return Rendania.Services.Serviceable.RichTextService.GetRichRangeText(state.amount, amount);
		}

		public override void InitState(ObjectiveState state)
		{
			// Counts live buildings whose model matches, e.g. two of the main model plus one
			// substitute gives 3.
			state.amount = Rendania.Services.Serviceable.BuildingsService.Buildings.Values.Count(IsMatch);
		}

		public override bool IsCompleted(ObjectiveState state)
		{
			return state.amount >= amount;
		}

		public override void Complete()
		{
		}

		public void BuildingFinished(ObjectiveState state, BuildingModel model)
		{
			if (IsMatch(model))
			{
				state.amount++;
			}
		}

		public void BuildingRemoved(ObjectiveState state, BuildingModel model)
		{
			if (IsMatch(model))
			{
				// Mirror of BuildingFinished, with no lower bound on the count.
				state.amount--;
			}
		}

		/// <summary>
		/// Overload taking a placed building, so Count in InitState can use IsMatch as a method
		/// group.
		/// </summary>
		private bool IsMatch(Building b)
		{
			return IsMatch(b.BuildingModel);
		}

		private bool IsMatch(BuildingModel model)
		{
			if (building == model)
			{
				return true;
			}
			return substitutes != null && substitutes.Contains(model);
		}

		public override bool CanBePicked()
		{
			if (onlyIfBuildingAvailable && !IsBuildingAvailable())
			{
				return false;
			}
			if (onlyIfBuildingUnlocked && !IsBuildingUnlocked())
			{
				return false;
			}
			return Rendania.Services.Serviceable.FitnessService.Fits(building);
		}

		private bool IsBuildingAvailable()
		{
			return Rendania.Services.Serviceable.GameContentService.IsUnlocked(building);
		}

		private bool IsBuildingUnlocked()
		{
			return Rendania.Services.Serviceable.MetaConditionsService.IsUnlocked(building);
		}
	}
}
