/*
 * Declares the contract of the game service that holds a run's modifiers and answers queries about
 * them. Grant calls take an amount for a target named by a good, building, recipe tag, profession,
 * need category or season. Block and Enable calls switch rules per owner string, and each is
 * undone by a matching Remove call. Get, Is and Are calls return values and flags that game code
 * reads; many Get calls take a base value and return the value to use instead. Changes that
 * listeners react to are pushed through UniRx subjects and reactive properties.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Effects.Events;
using Rendania.Model.Events;
using Rendania.Model.Orders;
using Rendania.View.HUD;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IEffectsService : IGameService, IService
    {
        /// <summary>
        /// Subjects push only to observers subscribed when OnNext runs and keep no last value, so a
        /// late subscriber misses earlier changes. The payload varies per event, from an
        /// EffectEvent to a plain int or float.
        /// </summary>
        Subject<EffectEvent> OnBuildingStorageCapacityChanged { get; }
        Subject<int> OnBuildingsStorageGlobalCapacityChanged { get; }
        Subject<int> OnSeasonalEffectsMinHostilityChanged { get; }
        Subject<int> WildcardPicksChanged { get; }
        Subject<float> OnConstructionCostsChanged { get; }
        Subject<Unit> OnSacrificeStacksChanged { get; }
        /// <summary>
        /// Unit payloads carry no data, so these subjects only signal that a location request
        /// happened.
        /// </summary>
        Subject<Unit> OnGrassLocationRequested { get; }
        Subject<Unit> OnSpringsLocationRequested { get; }
        /// <summary>
        /// A ReactiveProperty keeps its current value and hands it to each new subscriber at once.
        /// By default it notifies only when the value changes, so views can bind to these flags
        /// without missing the starting state.
        /// </summary>
        ReactiveProperty<bool> GladeInfo { get; }
        ReactiveProperty<bool> DangerousGladeInfo { get; }
        ReactiveProperty<bool> IsHearthSacrificeBlocked { get; }
        ReactiveProperty<bool> IsVillagerDeathEffectBlocked { get; }
        /// <summary>
        /// These hold a BiomGenerationModel override and an InitialGladeReplacement TextAsset as
        /// reactive values, so readers can either poll .Value or subscribe to changes.
        /// </summary>
        ReactiveProperty<BiomGenerationModel> MapGenerationOverride { get; }
        ReactiveProperty<TextAsset> InitialGladeReplacement { get; }

        /// <summary>
        /// Each Grant method takes a string key naming its target, plus an int or float amount
        /// depending on the modifier.
        /// </summary>
        void GrantRawGoodProduction(string goodName, int amount);
        void GrantBuildingPercentageProduction(string building, float amount);
        void GrantBuildingExtraPercentageProduction(string building, float amount);
        void GrantRecipesTagPercentageProduction(string recipeTag, float amount);
        void GrantRecipesTagProductionRate(string recipeTag, float amount);
        void GrantBuildingProductionRate(string building, float amount);
        void GrantProfessionCapacity(string profession, int amount);
        void GrantProfessionSpeed(string profession, float amount);
        void GrantBuildingStorageCapacity(string building, int amount);
        void GrantBuildingsStorageGlobalCapacity(int amount);
        void GrantGrassAmount(float amount);
        void GrantSeasonLength(Season season, float amount);
        /// <summary>
        /// Glade info is granted per owner string and paired with RemoveGladeInfo, which takes the
        /// same kind of owner string.
        /// </summary>
        void GrantGladeInfo(string owner);
        void GrantTradeRoutesAmount(int amount);
        void GrantNewcomersBonus(int amount);
        void GrantNewcomersRaceBonus(string race, int amount);
        void GrantTraderSellPriceRate(string goodName, float amount);
        void GrantTradersIntervalRate(float amount);
        void GrantExtraGlade(string source);
        void GrantVillagerPerk(string perk);
        void GrantBuildingPerk(string building, string perk);
        void GrantChanceForExtraConsumption(string needCategory, float amount);
        void GrantChanceForNoConsumption(string needCategory, float amount);
        void GrantConstructionCostRate(float amount);
        void GrantTradeRoutesSpeed(float amount);
        /// <summary>
        /// The two overloads pick relics differently: one by a dangerous-only flag, the other by a
        /// LabelModel. GrantRelicsExtraRewardsChance is split the same way.
        /// </summary>
        void GrantRelicsWorkingRate(float amount, bool dangerousOnly);
        void GrantRelicsWorkingRate(float amount, LabelModel label);
        /// <summary>
        /// House capacity is granted either for one HouseModel or, through
        /// GrantGlobalHousesCapacity, with no house argument. GetHouseCapacity reads it for either
        /// a placed House or a HouseModel.
        /// </summary>
        void GrantHousesCapacity(int amount, HouseModel house);
        void GrantGlobalHousesCapacity(int amount);
        void GrantRelicsExtraRewardsChance(float amount, bool dangerous);
        void GrantRelicsExtraRewardsChance(float amount, LabelModel relicLabel);
        void GrantWildcardPick(int amount);
        /// <summary>
        /// The positiveEffects flag selects which group of seasonal effects the change applies to.
        /// OnSeasonalEffectsMinHostilityChanged carries an int to listeners.
        /// </summary>
        void ChangeSeasonalEffectsMinHostility(int change, bool positiveEffects);
        /// <summary>
        /// Each Block or Enable call here takes an owner string and has a matching Remove call,
        /// such as BlockPause with RemovePauseBlock or EnableAllBuildingsMoving with
        /// RemoveAllBuildingsMovingEnabler. The owner argument identifies the source in both calls
        /// of a pair.
        /// </summary>
        void BlockDangerousGladesInfo(string owner);
        void RemoveGladeInfo(string owner);
        void RemoveDangerousGladeInfoBlock(string owner);
        void BlockPause(string owner);
        void RemovePauseBlock(string owner);
        void BlockTrade(string owner);
        void RemoveTradeBlock(string owner);
        void BlockTradeRoutes(string owner);
        void RemoveTradeRoutesBlock(string owner);
        void BlockOrders(string owner);
        void BlockLeaving(string owner);
        void BlockReputationFromResolve(string owner);
        void BlockFavoring(string owner);
        void BlockConsumptionControl(string owner);
        void BlockBuildingsMoving(string owner);
        void EnableAllBuildingsMoving(string owner);
        void BlockTraderAttackPenalties(string owner);
        void BlockSeasonChange(string owner);
        void RemoveOrdersBlock(string owner);
        void RemoveLeavingBlock(string owner);
        void RemoveBuildingsMovingBlock(string owner);
        void RemoveAllBuildingsMovingEnabler(string owner);
        void RemoveReputationFromResolveBlock(string owner);
        void RemoveFavoringBlock(string owner);
        void RemoveConsumptionControlBlock(string owner);
        void RemoveTraderAttackPenaltiesBlock(string owner);
        void BlockHearthSacrifice(string owner);
        void BlockVillagerDeathEffect(string owner);
        void RemoveHearthSacrificeBlock(string owner);
        void RemoveVillagerDeathEffectBlock(string owner);
        /// <summary>
        /// A perk is removed by the same strings used to grant it: the perk name, and for buildings
        /// also the building name.
        /// </summary>
        void RemoveVillagerPerk(string perk);
        void RemoveBuildingPerk(string building, string perk);
        void RemoveSeasonChangeBlock(string onwer);

        /// <summary>
        /// Time and rate getters come in pairs. One takes a placed Building; the Preview variant
        /// takes a BuildingModel, so a value can be computed without a Building instance. The time
        /// getters also take the raw recipe time to adjust.
        /// </summary>
        float GetBuildingProductionTime(Building building, RecipeModel recipe, float rawTime);
        float GetBuildingProductionPreviewTime(BuildingModel buildingModel, RecipeModel recipe, float rawTime);
        float GetBuildingProductionRate(Building building, RecipeModel recipe);
        float GetBuildingProductionPreviewRate(BuildingModel buildingModel, RecipeModel recipe);
        /// <summary>
        /// Capacities are asked for per carrier instance, a Villager or a Cart, rather than per
        /// model.
        /// </summary>
        int GetVillagerCapacity(Villager villager);
        int GetCartCapacity(Characters.Carts.Cart cart);
        int GetBuildingStorageCapacity(string building);
        int GetHungerMultiplier();
        /// <summary>
        /// Base-value getters such as this one, GetSeasonLenght, GetRelicWorkingTime,
        /// GetHearthRange and GetCystBurningTime take the unmodified value and return the value to
        /// use in its place.
        /// </summary>
        int GetGrassAmount(int baseAmount);
        float GetSeasonLenght(Season season, float baseTime);
        int GetTradeRoutesAmount();
        /// <summary>
        /// Returns an int bonus for the DepositType passed as size.
        /// </summary>
        int GetRawDepositsChargesBonus(DepositType size);
        int GetNewcomersBonus();
        int GetNewcomersRaceBonus(string race);
        float GetTraderSellPriceFor(string goodName);
        float GetTraderSellPriceFor(GoodModel good);
        float GetTraderIntervalRate();
        float GetNewcomersIntervalRate();
        float GetResolveToReputationRatio(float baseAmount);
        /// <summary>
        /// The extra-consumption chance depends on the Villager as well as the need category, while
        /// the no-consumption chance is asked for per category only.
        /// </summary>
        float GetChanceForExtraConsumption(Villager villager, string needCategory);
        float GetChanceForNoConsumption(string needCategory);
        float GetFuelRate();
        float GetBurningTime(GoodModel good);
        float GetHearthSacraficeRate();
        float GetLeavingRate();
        float GetNewcomersGoodsRate();
        float GetConstructionRate();
        float GetRelicWorkingTime(float baseTime, Relic relic);
        float GetGracePeriod();
        float GetConstructionCostRate();
        float GetBuildingRefundRate(float baseRate);
        float GetTradeRoutesSpeed();
        float GetTradeRoutesTravelTime(float baseTime);
        float GetRelicExtraRewardsChance(Relic relic);
        float GetBlightRate();
        float GetCorruptionPerCyst();
        float GetCystBurningTime(float baseTime);
        float GetResolveNegativeChangePerSec(float baseValue);
        float GetEnginesBlightRate();
        float GetReputationTresholdIncreasePerReputation(RaceModel race);
        int GetWaterPerCyst();
        int GetOrdersOptionsAmount(int baseAmount);
        int GetTimedOrdersAmount(int baseAmount);
        int GetTraderMerchsAmount(Model.Trade.TraderModel trader);
        int GetHouseCapacity(House house);
        int GetHouseCapacity(HouseModel house);
        int GetHearthMaxHP();
        float GetHearthRange(float baseRange);
        float GetProfessionBonusSpeed(string profession);
        int GetWildcardPicksLeft();
        int GetCorruptionPerRemovedCyst(int baseValue);
        /// <summary>
        /// Returns a per-recipe stack limit. OnSacrificeStacksChanged carries only Unit, so
        /// listeners have to query again to learn the new values.
        /// </summary>
        int GetMaxStacksFor(HearthSacrificeRecipe recipe);
        /// <summary>
        /// These take a base Good and return a Good to use in its place for trade route rewards and
        /// fuel.
        /// </summary>
        Good GetTradeRoutesRewards(Good baseReward);
        Good GetTradeRoutesFuel(Good baseFuel);
        bool IsPauseBlocked();
        bool IsTradeBlocked();
        bool AreTradeRoutesBlocked();
        bool AreOrdersBlocked();
        bool IsLeavingBlocked();
        bool IsReputationFromResolveBlocked();
        bool IsFavoringBlocked();
        bool IsConsumptionControlBlocked();
        bool IsMovingBuildingsBlocked();
        bool IsMovingAllBuildingsEnabled();
        bool AreTraderAttackPenaltiesBlocked();
        bool IsSeasonChangeBlocked();
        bool IsAltarActive();
        /// <summary>
        /// Callers can check CanSaveVillager before calling SaveVillager, which receives the
        /// villager, the loss type and a reason key.
        /// </summary>
        bool CanSaveVillager();
        void SaveVillager(Villager villager, VillagerLossType lossType, string reasonKey);
        Good GetProduction(Building building, Good baseProduction);
        /// <summary>
        /// This overload also takes the recipe and an isExtra flag, which is false when omitted.
        /// </summary>
        Good GetProduction(Building building, Good baseProduction, RecipeModel recipe, bool isExtra = false);
        /// <summary>
        /// extraChance is 0 when omitted. The result is an int multiplier for one Villager working
        /// in one Building.
        /// </summary>
        int GetProductionMultiplier(Building building, Villager villager, float extraChance = 0);
        float GetVillagerBreakTime(Villager villager);
        /// <summary>
        /// Speed depends on the actor, on whether it is on a road, and on a roadFactor passed in by
        /// the caller.
        /// </summary>
        float GetActorSpeed(Characters.Actor actor, bool onRoad, float roadFactor);
        /// <summary>
        /// Returns an array of GladeLevel values. GrantExtraGlade, which adds to them, takes a
        /// source string.
        /// </summary>
        GladeLevel[] GetExtraGlades();
        IEnumerable<EffectModel> GetAllConditions();
        List<string> GetPerksFor(BuildingModel building);
        /// <summary>
        /// Turns a list of effect strings into a single display string.
        /// </summary>
        string GetEffectsDisplayList(List<string> effects);
    }
}
