/*
 * Order enums: a flags set of difficulties and the kind of logic an order tracks.
 */
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Model.Effects;
using Rendania.Buildings;
using Sirenix.OdinInspector;
using Rendania.Tile;
using Rendania.Model.UI;
using Rendania.MapObjects;

namespace Rendania.Model.Orders
{
	/// <summary>
	/// Each difficulty is one bit (Easy 1, Medium 2, Hard 4), so Easy | Hard is 5 and None (0) is
	/// the empty set. Test membership with a bitwise and, since HasFlag(None) is true for any
	/// value.
	/// </summary>
	[System.Flags]
	public enum OrderDifficulty
	{
		None = 0,
		Easy = 1 << 0,
		Medium = 1 << 1,
		Hard = 1 << 2
	}

	/// <summary>
	/// Values are implicit, with None = 0 and Good = 1 up to GoodProduced last; inserting a member
	/// renumbers those after it.
	/// </summary>
	public enum OrderLogicType
	{
		None,
		
		Good,
		BuildingConstruction,
		RaceResolveForTime,
		RaceAmountForTime,
		GladeDiscovery,
		BuildingOwning,
		NeedServed,
		ProfessionAmount,
		RelicResolved,
		TraderValueSold,
		NeedSatisfiedForTime,
		IngredientChanged,
		ProfessionRaceAmount,
		BuildingProduction,
		GoodSold,
		GoodSacraficed,
		NaturalResourceDepleted,
		NoNaturalResourceDepletedForTime,
		TradeRouteFinished,
		TradeTownStandingLeveledUp,
		HubLeveledUp,
		HostilityForTime,
		HostilityBelowForTime,
		CystsAmount,
		CystsRemoved,
		TraderAssault,
		RelicResolvedWithReward,
		StarvingVillagersAmount,
		NeedsNotAllowedForTime,
		DecorationTypeOwning,
		RelicIngredientChanged,
		EnginesAmount,
		WaterUsed,
		TradeRouteWithMinValueFinished,
		GladeDiscoveryInTime,
		TraderTransactionValue,
		TraderMerchandiseBought,
		RelicsResolvedInTime,
		ReputationGainedFromSource,
		NeedsCategoryServed,
		NeedsCategorySatisfiedForTime,
		EnginesConnected,
		EnginesLevelForTime,
		DynamicRaceResolveForTime,
		UpgradedBuildingOwned,
		GoodProduced
	}
}
