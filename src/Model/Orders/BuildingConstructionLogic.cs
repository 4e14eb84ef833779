/*
 * Order objective counting how often one building model finishes construction. BuildingFinished
 * adds one per matching finish and IsCompleted compares that count with the target amount, while
 * InitState leaves the count as the state already holds it. CanBePicked applies the two optional
 * unlock gates before asking the fitness service about the building.
 */
using System;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class BuildingConstructionLogic : OrderLogic
	{
		public BuildingModel building;

		public int amount;

		[Header("Conditions")]
		public bool onlyIfBuildingUnlocked = true;

		public bool onlyIfBuildingAvailable;

		public override OrderLogicType Type => OrderLogicType.BuildingConstruction;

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
			// Exact reference match on the model; this logic has no substitutes list.
			if (building == model)
			{
				state.amount++;
			}
		}

		public override bool CanBePicked()
		{
			// The availability flag asks the game content service and the unlock flag asks the
			// meta conditions service; either failing check blocks picking.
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
