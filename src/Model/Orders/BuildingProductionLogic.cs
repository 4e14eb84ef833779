/*
 * Order objective summing units of one good produced by a building model or any of its
 * substitutes. OnAnyProduction adds the event's amount when both the building and the good name
 * match. IsCompleted compares the sum with good.amount, which is also the displayed target.
 * InitState leaves the sum as the state holds it, and picking uses the same unlock and fitness
 * gates as the other building orders.
 */
using System;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class BuildingProductionLogic : OrderLogic
	{
		public BuildingModel building;

		[AllowedNull]
		public BuildingModel[] substitutes = new BuildingModel[0];

		public GoodRef good;

		[Header("Conditions")]
		public bool onlyIfBuildingUnlocked = true;

		public bool onlyIfBuildingAvailable;

		public override OrderLogicType Type => OrderLogicType.BuildingProduction;

		public override bool Timed => false;

		public override Sprite Icon => good?.Icon;

		public override Sprite TypeIcon => Config?.buildingProductionLogicIcon;

		/// <summary>
		/// Both texts fill localized templates from config keys with the good and building names;
		/// the description also gets the target amount.
		/// </summary>
		public override string DisplayName => GetText(Config.buildingProductionLogicName.key, good.DisplayName, building.displayName);

		public override string Description => GetText(Config.buildingProductionLogicDesc.key, good.DisplayName, good.amount, building.displayName);

		public override string GetAmountText()
		{
			return good.amount.ToString();
		}

		public override string GetAmountText(ObjectiveState state)
		{
			return Rendania.Services.Serviceable.RichTextService.GetRichRangeText(state.amount, good.amount);
		}

		public override void InitState(ObjectiveState state)
		{
		}

		public override bool IsCompleted(ObjectiveState state)
		{
			return state.amount >= good.amount;
		}

		public override void Complete()
		{
		}

		public void OnAnyProduction(ObjectiveState state, BuildingProductionEvent productionEvent)
		{
			// The good is compared by name, e.g. an event for 5 of the same good lifts 12 of 20 to
			// 17; other goods or buildings are ignored.
			if (IsMatch(productionEvent.building) && productionEvent.good.name == good.Name)
			{
				state.amount += productionEvent.good.amount;
			}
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

		private bool IsMatch(BuildingModel model)
		{
			if (building == model)
			{
				return true;
			}
			return substitutes != null && substitutes.Contains(model);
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
