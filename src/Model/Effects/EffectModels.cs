/*
 * Effect-layer enums give the context an effect applies to, the kind of hook logic, text argument
 * kinds and villager speed reward scopes. IHookedEffectsPreviewProvider declares the same five
 * preview members as IHookMonitor.
 */
using Newtonsoft.Json;
using Sirenix.OdinInspector;

using Rendania.Buildings;
using Rendania.Model.Effects.Hooked;
using Rendania.Controller.Generator;
using Rendania.Services;
using Rendania.Services.Analytics;

using static Rendania.Model.Descriptions;
using Rendania.Controller.Effects;
using Rendania.Model.Generator;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.WorldMap.UI;
using Rendania.WorldMap;
using Rendania.Tile;

namespace Rendania.Model.Effects
{
	public enum EffectContextType
	{
		None,
		Building,
		Villager,
		Deposit
	}

	/// <summary>
	/// Values are implicit, from None = 0 onward; inserting a member mid-list renumbers every
	/// member after it.
	/// </summary>
	public enum HookLogicType
	{
		None,
		VillagerDeath,
		GoodProduced,
		ReputationGained,
		ReputationPenaltyGained,
		GladeDiscovered,
		GameTimePassed,
		SeasonChange,
		RelicResolved,
		TraderValueSold,
		HostilityLevelChangedHook,
		NaturalResourceDepleted,
		NeedFulfilled,
		VillagersAmount,
		ProfessionTagAmount,
		TradeRouteCollected,
		TradeRouteStarted,
		TradeTownStandingLeveledUp,
		HubLeveledUp,
		CystRemoved,
		CystsAmount,
		OngoingHearthCorruption,
		BuildingsWithBlightLevel,
		YearChange,
		UniqueBuildingsOwned,
		TraderArrival,
		DepositDepleted,
		ReputationPointGained,
		GoodStoredAmount,
		RelicsInProgress,
		NewcomersAccepted,
		EnginesAmount,
		WaterUsed,
		GoodProducedByCategory,
		WaterTankFull,
		ExpectedCorruption,
		GoodProducedByList,
		NeedSatisfiedByList,
		TradeRouteWithMinValueCollected,
		ActiveTradeRoutes,
		GoodsSacrificedInTime,
		VillagerHousedInUpgradedHouse,
		SeasonsAmount,
		DepositChargeUsed
	}

	public interface IHookedEffectsPreviewProvider
	{
		int GetFiredAmountPreview(HookLogic model);
		float GetInitFloatAmount(HookLogic model);
		int GetInitAmount(HookLogic model);
		int GetInitProgress(HookLogic model);
		float GetInitProgressFloat(HookLogic model);
	}

	/// <summary>
	/// Here RawAmount is 2 and NestedArg0 to NestedArg3 are 3 to 6. The Hooked namespace's
	/// TextArgType puts DisplayName at 2 and shifts these up by one. Code importing both namespaces
	/// must qualify the name.
	/// </summary>
	public enum TextArgType
	{
		Amount,
		Description,
		RawAmount,
		NestedArg0,
		NestedArg1,
		NestedArg2,
		NestedArg3
	}

	public enum VillagerSpeedRewardType
	{
		Global,
		Roads,
		OffRoads
	}
}
