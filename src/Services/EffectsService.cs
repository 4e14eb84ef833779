/*
 * Central store and calculator for the gameplay modifiers that effects add during a settlement
 * game. On loading, a new game applies the biome, world, difficulty and condition effects in a
 * fixed early and late order. After that, effects call the Grant, Block and Remove methods, which
 * write running totals, per-key dictionaries and owner collections into the shared EffectsState.
 * The Get methods combine those totals with meta perk bonuses and base values, usually clamped to
 * ranges from Settings. Some changes are also pushed to listeners through UniRx subjects, reactive
 * flags or the game blackboard.
 */
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Characters;
using Rendania.Characters.Carts;
using Rendania.Characters.Villagers;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Effects;
using Rendania.Model.Events;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.Services.Effects;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UniRx;
using Unity.Collections.LowLevel.Unsafe;
using Rendania.WorldMap;
using Cysharp.Threading.Tasks;
using Rendania.Buildings.Observers;

namespace Rendania.Services
{
  public class EffectsService : GameService, IEffectsService
  {
    /// <summary>
    /// Storage and construction-cost subjects carry the amount just granted (a delta), not the new
    /// total; WildcardPicksChanged is different and carries the resulting total.
    /// </summary>
    public Subject<int> OnBuildingsStorageGlobalCapacityChanged { get; } = new Subject<int>();
    public Subject<int> OnSeasonalEffectsMinHostilityChanged { get; } = new Subject<int>();
    public Subject<EffectEvent> OnBuildingStorageCapacityChanged { get; } = new Subject<EffectEvent>();
    public Subject<Unit> OnSacrificeStacksChanged { get; } = new Subject<Unit>();
    public Subject<int> WildcardPicksChanged { get; } = new Subject<int>();
    public Subject<float> OnConstructionCostsChanged { get; } = new Subject<float>();

    public Subject<Unit> OnGrassLocationRequested { get; } = new Subject<Unit>();
    public Subject<Unit> OnSpringsLocationRequested { get; } = new Subject<Unit>();

    /// <summary>
    /// These flags mirror owner collections in EffectsState. PrepareInitialValues and the matching
    /// Grant, Block or Remove methods recompute them, and a UniRx ReactiveProperty only notifies
    /// subscribers when the value actually changes.
    /// </summary>
    public ReactiveProperty<bool> GladeInfo { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> DangerousGladeInfo { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> IsHearthSacrificeBlocked { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> IsVillagerDeathEffectBlocked { get; } = new ReactiveProperty<bool>();

    public ReactiveProperty<BiomGenerationModel> MapGenerationOverride { get; } = new ReactiveProperty<BiomGenerationModel>();

    public ReactiveProperty<TextAsset> InitialGladeReplacement { get; } = new ReactiveProperty<TextAsset>();

    // shortcuts
    private EffectsState Effects => Serviceable.StateService.Effects;
    /// <summary>
    /// Like Effects above, this is evaluated on every access, so it always reads whatever state
    /// object the service holds at that moment instead of caching a reference.
    /// </summary>
    private MetaPerksState MetaPerks => Serviceable.MetaStateService.Perks;

    /// <summary>
    /// Villager saving is delegated to this helper; CanSaveVillager and SaveVillager only forward
    /// to it.
    /// </summary>
    private SaveVillagerEffectsHelper villagerEffectsHelper = new SaveVillagerEffectsHelper();
    /// <summary>
    /// All good-amount and production-multiplier math is forwarded here; this class only exposes it
    /// through GetProduction and GetProductionMultiplier.
    /// </summary>
    private ProductionCalculator productionCalculator = new ProductionCalculator();

    /// <summary>
    /// These services must be ready before OnLoading runs, because loading reads state, settings,
    /// the biome and difficulty from them.
    /// </summary>
    protected override IService[] GetDependencies()
    {
      return new IService[]
      {
        Serviceable.StateService,
        Serviceable.GameContentService,
        Serviceable.BiomeService,
        Serviceable.RacesService,
      };
    }

    /// <summary>
    /// Initial effects are applied only to a game that was not loaded from a save; a loaded game
    /// already has their results stored in EffectsState, and applying them again would add every
    /// bonus twice. The late callback is registered first, so it runs once all services have
    /// finished loading, while the early effects are applied immediately here.
    /// </summary>
    protected override UniTask OnLoading()
    {
      if (Serviceable.WasNotLoaded)
      {
        Serviceable.GameServices.AddLoadingCallback(AddLateInitialEffects);

        AddEarlyInitialEffects();
        ApplyWorldFieldModifiers();
        AddDifficultyEarlyModifiers();
      }

      // Runs for both new and loaded games: the owner collections are saved state but the reactive
      // flags are not, so they have to be rebuilt from the collections every time.
      PrepareInitialValues();

      return base.OnLoading();
    }

    private void PrepareInitialValues()
    {
      GladeInfo.Value = Effects.gladeInfoOwners.Count > 0;
      // This flag has the opposite sense to the others: it is true when nobody is blocking, so any
      // single block owner hides the dangerous-glade info.
      DangerousGladeInfo.Value = Effects.dangerousGladeInfoBlocksOwners.Count == 0;
      IsHearthSacrificeBlocked.Value = Effects.hearthSacrificeBlockOwners.Count > 0;
      IsVillagerDeathEffectBlocked.Value = Effects.villagerDeathEffectBlockOwners.Count > 0;
    }

    public void ApplyWorldFieldModifiers()
    {
      // Tutorial maps skip the world's early condition effects entirely.
      if (Serviceable.TutorialService.IsAnyTutorial(
        Serviceable.Biome))
      {
        return;
      }

      foreach (string modificator in Serviceable.StateService.Conditions.earlyEffects)
      {
        // Each stored name is resolved to its effect model through Settings and applied with no
        // context and a zero context id.
        Serviceable.Settings.GetEffect(modificator).Apply(EffectContextType.None, 0);
      }
    }

    private void AddDifficultyEarlyModifiers()
    {
      // Custom games skip all difficulty modifiers; the late pass in AddLateInitialEffects checks
      // the same condition for the non-early ones.
      if (Serviceable.ConditionsService.IsCustomGame())
      {
        return;
      }

      // The early pass only handles modifiers flagged isEarlyEffect; the remaining ones are
      // consumed later in AddLateInitialEffects, so each modifier is consumed exactly once across
      // both passes.
      foreach (AscensionModifierModel difficultyModifier in Serviceable.BiomeService.Difficulty.modifiers)
      {
        if (difficultyModifier.isEarlyEffect)
        {
          difficultyModifier.effect.ConsumeAsNonPerk(EffectContextType.None, 0);
        }
      }
    }

    private void AddEarlyInitialEffects()
    {
      foreach (EffectModel biomeModifier in Serviceable.Biome.earlyEffects)
      {
        biomeModifier.Apply(EffectContextType.None, 0);
      }
    }

    /// <summary>
    /// Runs as a loading callback after the other services are ready. It applies, in order, the
    /// biome's regular effects, the current cycle's event effects, embark and late game conditions,
    /// the non-early difficulty modifiers, and the blight starting effects.
    /// </summary>
    private void AddLateInitialEffects()
    {
      foreach (EffectModel biomeModifier in Serviceable.Biome.effects)
      {
        biomeModifier.Apply(EffectContextType.None, 0);
      }

      foreach (string activeEvent in Serviceable.WorldStateService.Cycle.activeEventsEffects)
      {
        Serviceable.Settings.GetEffect(activeEvent).Apply(EffectContextType.None, 0);
      }

      foreach (string condition in Serviceable.MetaStateService.GameConditions.embarkEffects)
      {
        Serviceable.Settings.GetEffect(condition).Apply(EffectContextType.None, 0);
      }

      foreach (string condition in Serviceable.MetaStateService.GameConditions.lateEffects)
      {
        Serviceable.Settings.GetEffect(condition).Apply(EffectContextType.None, 0);
      }

      if (!Serviceable.ConditionsService.IsCustomGame())
      {
        foreach (AscensionModifierModel difficultyModifier in Serviceable.BiomeService.Difficulty.modifiers)
        {
          if (!difficultyModifier.isEarlyEffect)
          {
            difficultyModifier.effect.ConsumeAsNonPerk(EffectContextType.None, 0);
          }
        }
      }

      // Blight starting effects need both an active blight condition and a non-tutorial biome.
      if (Serviceable.ConditionsService.IsBlightActive() &&
      !Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
      {
        foreach (EffectModel effect in Serviceable.Settings.blightConfig.initialEffects)
        {
          effect.Apply(EffectContextType.None, 0);
        }
      }
    }

    /// <summary>
    /// The query is lazy, so it re-reads state each time it is enumerated. Named conditions and
    /// cycle events are resolved to models and merged with the biome effects, then sorted by
    /// IsPositive; since false sorts before true, negative effects come first. Difficulty modifiers
    /// are appended after the sort, unsorted, and only those marked isShown outside custom games.
    /// </summary>
    public IEnumerable<EffectModel> GetAllConditions()
    {
      return
        Serviceable.StateService.Conditions.earlyEffects
          .Concat(Serviceable.StateService.Conditions.lateEffects)
          .Concat(Serviceable.WorldStateService.Cycle.activeEventsEffects)
          .Select(e => Serviceable.Settings.GetEffect(e))
          .Concat(Serviceable.Biome.effects)
          .Concat(Serviceable.Biome.earlyEffects)
          .OrderBy(e => e.IsPositive)
          .Concat(Serviceable.BiomeService.Difficulty.modifiers.Where(e => e.isShown && !Serviceable.ConditionsService.IsCustomGame()).Select(e => e.effect));
    }

    /// <summary>
    /// A missing key is seeded with 0 before adding, so the first grant for a good sets its bonus
    /// to the amount. For example, granting 2 and then 3 for the same good stores 5, and a negative
    /// amount lowers it.
    /// </summary>
    public void GrantRawGoodProduction(string goodName, int amount)
    {
      if (!Effects.rawGoodsProductionBonus.ContainsKey(goodName))
      {
        Effects.rawGoodsProductionBonus.Add(goodName, 0);
      }

      Effects.rawGoodsProductionBonus[goodName] += amount;
    }

    public Good GetProduction(Building building, Good baseProduction)
    {
      return productionCalculator.GetResult(building, baseProduction);
    }

    public Good GetProduction(Building building, Good baseProduction, RecipeModel recipe, bool isExtra = false)
    {
      return productionCalculator.GetResult(building, baseProduction, recipe, isExtra);
    }

    public int GetProductionMultiplier(Building building, Villager villager, float extraChance = 0)
    {
      return productionCalculator.GetProductionMultiplier(building, villager, extraChance);
    }

    /// <summary>
    /// Same seed-then-add pattern as the raw good bonus, keyed by building name; repeated grants
    /// accumulate, e.g. 0.1 and 0.15 give 0.25.
    /// </summary>
    public void GrantBuildingPercentageProduction(string building, float amount)
    {
      if (!Effects.buildingPercentageProductionBonus.ContainsKey(building))
      {
        Effects.buildingPercentageProductionBonus.Add(building, 0);
      }

      Effects.buildingPercentageProductionBonus[building] += amount;
    }

    /// <summary>
    /// Kept in a separate dictionary from the plain percentage bonus, with the same seed-then-add
    /// accumulation.
    /// </summary>
    public void GrantBuildingExtraPercentageProduction(string building, float amount)
    {
      if (!Effects.buildingPercentageExtraProductionBonus.ContainsKey(building))
      {
        Effects.buildingPercentageExtraProductionBonus.Add(building, 0);
      }

      Effects.buildingPercentageExtraProductionBonus[building] += amount;
    }

    /// <summary>
    /// Keyed by recipe tag name; it accumulates the same way as the building bonuses.
    /// </summary>
    public void GrantRecipesTagPercentageProduction(string recipesTag, float amount)
    {
      if (!Effects.recipesTagsPercentageProductionBonus.ContainsKey(recipesTag))
      {
        Effects.recipesTagsPercentageProductionBonus.Add(recipesTag, 0);
      }

      Effects.recipesTagsPercentageProductionBonus[recipesTag] += amount;
    }

    /// <summary>
    /// These per-tag totals are the values summed by GetRecipeProductionRateBonus for every tag of
    /// a recipe.
    /// </summary>
    public void GrantRecipesTagProductionRate(string recipesTag, float amount)
    {
      if (!Effects.recipesTagsProductionRateBonus.ContainsKey(recipesTag))
      {
        Effects.recipesTagsProductionRateBonus.Add(recipesTag, 0);
      }

      Effects.recipesTagsProductionRateBonus[recipesTag] += amount;
    }

    /// <summary>
    /// Profession capacity and speed go through Change on the keyed collection rather than the
    /// explicit ContainsKey pattern used above.
    /// </summary>
    public void GrantProfessionCapacity(string profession, int amount)
    {
      Effects.professionsBonusCapacity.Change(profession, amount);
    }

    public void GrantProfessionSpeed(string profession, float amount)
    {
      Effects.professionsBonusSpeed.Change(profession, amount);
    }

    /// <summary>
    /// Capacity is the plain sum of five parts: profession base, the global effect bonus, the
    /// global meta perk bonus, the profession bonus and the workplace upgrade bonus. For example 10
    /// + 2 + 1 + 0 + 3 gives 15. There is no clamp, so negative bonuses can lower it below the
    /// base.
    /// </summary>
    public int GetVillagerCapacity(Villager villager)
    {
      return 
        villager.professionModel.MaxCapacity
        + Effects.globalBonusCapacity
        + MetaPerks.globalCapacityBonus
        + GetProfessionsBonusCapacity(villager.Profession)
        + GetWorkplaceBonusCapacity(villager);
    }

    /// <summary>
    /// Same sum as for villagers, but it starts from the cart model's base capacity and uses the
    /// profession of the cart's workplace.
    /// </summary>
    public int GetCartCapacity(Cart cart)
    {
      return 
        cart.model.baseCapacity
        + Effects.globalBonusCapacity
        + MetaPerks.globalCapacityBonus
        + GetProfessionsBonusCapacity(cart.GetWorkplaceProfession().Name)
        + GetWorkplaceBonusCapacity(cart);
    }

    /// <summary>
    /// Both a workplace and upgrades on it are needed before the upgrade state is read; in every
    /// other case the bonus is 0.
    /// </summary>
    private int GetWorkplaceBonusCapacity(Villager villager)
    {
      if (!villager.HasWorkplace())
      {
        return 0;
      }

      if (!villager.GetWorkplace().HasUpgrades)
      {
        return 0;
      }

      return villager.GetWorkplace().UpgradableState.workersExtraCapacity;
    }

    private int GetProfessionsBonusCapacity(string profession)
    {
      return Effects.professionsBonusCapacity.GetSafe(profession);
    }

    /// <summary>
    /// Unlike the villager version this reads the upgrade state with no checks, so it relies on the
    /// cart having a workplace with a non-null upgrade state.
    /// </summary>
    private int GetWorkplaceBonusCapacity(Cart cart)
    {
      return cart.GetWorkplace().UpgradableState.workersExtraCapacity;
    }

    /// <summary>
    /// The running total is stored, but subscribers get only this grant's amount.
    /// </summary>
    public void GrantBuildingsStorageGlobalCapacity(int amount)
    {
      Effects.globalStoragesBonusCapacity += amount;
      OnBuildingsStorageGlobalCapacityChanged.OnNext(amount);
    }

    public void GrantBuildingStorageCapacity(string building, int amount)
    {
      Effects.buildingRawStorageBonus.Change(building, amount);
      OnBuildingStorageCapacityChanged.OnNext(new EffectEvent(building, amount));
    }

    /// <summary>
    /// Returns only the bonus storage (meta perk, global effect and per-building effect), not the
    /// building's base capacity; callers add it to their own base.
    /// </summary>
    public int GetBuildingStorageCapacity(string building)
    {
      return
        MetaPerks.globalBuildingStorageBonus +
        Effects.globalStoragesBonusCapacity +
        Effects.buildingRawStorageBonus.GetSafe(building);
    }

    public void GrantBuildingProductionRate(string building, float amount)
    {
      Effects.buildingPercentageProductionRateBonus.Change(building, amount);
    }

    /// <summary>
    /// Time is raw time divided by the clamped rate; for example 60 seconds at a rate of 1.5 gives
    /// 40 seconds. The rate is clamped to the Settings bounds, so it can never go outside them.
    /// </summary>
    public float GetBuildingProductionTime(Building building, RecipeModel recipe, float rawTime)
    {
      return rawTime * (1f / GetBuildingProductionRate(building, recipe));
    }

    public float GetBuildingProductionPreviewTime(BuildingModel buildingModel, RecipeModel recipe, float rawTime)
    {
      return rawTime * (1f / GetBuildingProductionPreviewRate(buildingModel, recipe));
    }

    /// <summary>
    /// The raw rate is clamped first, then the building's upgrade bonus is added and the sum is
    /// clamped again. So a raw rate already pinned at the minimum gets the upgrade bonus added on
    /// top of that minimum rather than on top of the unclamped value.
    /// </summary>
    public float GetBuildingProductionRate(Building building, RecipeModel recipe)
    {
      return Mathf.Clamp(
          GetBuildingRawProductionRate(building.BuildingModel, recipe)
          + GetInternalProductionRate(building),
          Serviceable.Settings.minProductionSpeed,
          Serviceable.Settings.maxProductionSpeed
      );
    }

    /// <summary>
    /// Starts from a base rate of 1 and adds the per-building, recipe-tag, global effect and meta
    /// perk bonuses. For example 1 + 0.2 + 0.1 + 0 + 0.05 gives 1.35 before clamping.
    /// </summary>
    public float GetBuildingRawProductionRate(BuildingModel buildingModel, RecipeModel recipe)
    {
      return
        Mathf.Clamp(1f
        + Effects.buildingPercentageProductionRateBonus.GetSafe(buildingModel.Name)
        + GetRecipeProductionRateBonus(recipe)
        + Effects.globalProductionRateBonus
        + MetaPerks.globalProductionSpeedBonusRate,
        Serviceable.Settings.minProductionSpeed,
        Serviceable.Settings.maxProductionSpeed
        );
    }

    /// <summary>
    /// Previews work from a model only, so no upgrade bonus is included. The value is already
    /// clamped by GetBuildingRawProductionRate, so clamping it again here leaves it unchanged.
    /// </summary>
    public float GetBuildingProductionPreviewRate(BuildingModel buildingModel, RecipeModel recipe)
    {
      return
        Mathf.Clamp(GetBuildingRawProductionRate(buildingModel, recipe),
        Serviceable.Settings.minProductionSpeed,
        Serviceable.Settings.maxProductionSpeed
        );
    }

    private float GetInternalProductionRate(Building building)
    {
      // Buildings without upgrade state contribute no internal rate bonus.
      if (building.UpgradableState == null)
      {
        return 0;
      }

      return building.UpgradableState.productionRateBonus;
    }

    /// <summary>
    /// With no recipe this returns 0, so passing null gives the same rate as a recipe without
    /// tags.
    /// </summary>
    private float GetRecipeProductionRateBonus(RecipeModel recipe)
    {
      if (recipe == null)
      {
        return 0f;
      }

      float result = 0;

      // Each tag's bonus is added separately; a recipe tagged with two tags whose bonuses are 0.1
      // and 0.2 gets 0.3, and a tag with no entry adds 0.
      foreach (ModelTag tag in recipe.tags)
      {
        result += GetRecipeTagProductionRateBonus(tag.Name);
      }

      return result;
    }

    private float GetRecipeTagProductionRateBonus(string tag)
    {
      if (!Effects.recipesTagsProductionRateBonus.ContainsKey(tag))
      {
        return 0;
      }

      return Effects.recipesTagsProductionRateBonus[tag];
    }

    public void GrantTradeRoutesAmount(int amount)
    {
      Effects.bonusTradeRoutes += amount;
    }

    public void GrantNewcomersBonus(int amount)
    {
      Effects.newcomersBonus += amount;
    }

    public void GrantNewcomersRaceBonus(string race, int amount)
    {
      // Uses the indexer to seed 0 instead of Add, but the effect is the same: the first grant
      // sets the bonus to the amount.
      if (!Effects.newcomersRaceBonus.ContainsKey(race))
      {
        Effects.newcomersRaceBonus[race] = 0;
      }

      Effects.newcomersRaceBonus[race] += amount;
    }

    public void GrantGrassAmount(float amount)
    {
      Effects.grassAmountRatio += amount;
    }

    /// <summary>
    /// Stores the effect's name; GetExtraGlades later resolves each stored name back to its glade.
    /// </summary>
    public void GrantExtraGlade(string source)
    {
      Effects.extraGladesEffects.Add(source);
    }

    public int GetHungerMultiplier()
    {
      // The multiplier never drops below 1, even if effects push the stored value to 0 or below.
      return Mathf.Max(1, Effects.hungerMultiplier);
    }

    /// <summary>
    /// A ratio of exactly 0 turns grass off completely, and the meta perk bonus is then ignored.
    /// Otherwise the base is scaled by the summed ratios and rounded; for example 10 with a ratio
    /// of 1 and a perk of 0.5 gives 15.
    /// </summary>
    public int GetGrassAmount(int baseAmount)
    {
      if (Effects.grassAmountRatio == 0)
      {
        return 0;
      }

      return Mathf.RoundToInt(baseAmount * (Effects.grassAmountRatio + Serviceable.MetaStateService.Perks.grassAmountBonusRatio));
    }

    /// <summary>
    /// The rate for the season is clamped before it scales the base time; for example a base of 120
    /// with a rate of 1.25 gives 150 if 1.25 is within the bounds.
    /// </summary>
    public float GetSeasonLenght(Season season, float baseTime)
    {
      return baseTime * Mathf.Clamp(GetSeasonLenghtRate(season), Serviceable.Settings.minSeasonLengthRate, Serviceable.Settings.maxSeasonLengthRate);
    }

    private float GetSeasonLenghtRate(Season season)
    {
      switch (season)
      {
        case Season.Drizzle:
          return Effects.drizzleLength;
        case Season.Clearance:
          return Effects.clearanceleLength;
        case Season.Storm:
          return Effects.stormLength;
        default:
          // Only the three handled seasons have a length rate; any other value throws.
          throw new System.NotImplementedException(season.ToString());
      }
    }

    public void GrantSeasonLength(Season season, float amount)
    {
      switch (season)
      {
        case Season.Drizzle:
          Effects.drizzleLength += amount;
          break;
        case Season.Clearance:
          Effects.clearanceleLength += amount;
          break;
        case Season.Storm:
          Effects.stormLength += amount;
          break;
        default:
          // Mirrors GetSeasonLenghtRate: any season other than these three throws instead of being
          // ignored.
          throw new System.NotImplementedException(season.ToString());
      }
    }

    /// <summary>
    /// Multiplies the base speed by the actor's own factor, the global factor plus meta bonus, the
    /// road factor passed in, and the road or off-road factor. The final product is clamped to the
    /// absolute villager speed bounds, so each factor can go out of range on its own but the result
    /// cannot.
    /// </summary>
    public float GetActorSpeed(Actor actor, bool onRoad, float roadFactor)
    {
      return
        Mathf.Clamp(
          Serviceable.Settings.BaseSpeed
         * actor.GetSpeedFactor()
         * (Effects.globalSpeedFactor + MetaPerks.globalSpeedBonusRate)
         * roadFactor
         * (onRoad ? Effects.roadsSpeedFactor : Effects.offroadSpeedFacotr),
          Serviceable.Settings.minVillagerAbsoluteSpeed,
          Serviceable.Settings.maxVillagerAbsoluteSpeed
        );
    }

    /// <summary>
    /// The clamp applies to the combined global and per-villager rate, and that is then multiplied
    /// by the base consumption time.
    /// </summary>
    public float GetVillagerBreakTime(Villager villager)
    {
      return
        Serviceable.Settings.NeedsConsumptionTime
        * Mathf.Clamp(
            Effects.villagersBreakTimeRate + villager.state.perks.bonusBreakTimeRate,
            Serviceable.Settings.minVillagerBreakTimeRate,
            Serviceable.Settings.maxVillagerBreakTimeRate
          );
    }

    public int GetTradeRoutesAmount()
    {
      // The meta limit plus effect bonus is floored at 0, so negative bonuses can remove all
      // routes but never give a negative count.
      return Mathf.Max(0, Serviceable.MetaPerksService.GetMetaTradeRoutesLimit() + Effects.bonusTradeRoutes);
    }

    /// <summary>
    /// The meta bonus is always included; small and large deposits add their own effect bonus, and
    /// any other size gets only the meta bonus.
    /// </summary>
    public int GetRawDepositsChargesBonus(DepositType size)
    {
      int metaBonus = MetaPerks.rawDepositsChargesBonus;
      switch (size)
      {
        case DepositType.Small:
          return Effects.smallDepositsChargesBonus + metaBonus;
        case DepositType.Large:
          return Effects.largeDepositsChargesBonus + metaBonus;
        default:
          return metaBonus;
      }
    }

    public int GetNewcomersBonus()
    {
      return Effects.newcomersBonus;
    }

    public int GetNewcomersRaceBonus(string race)
    {
      if (!Effects.newcomersRaceBonus.ContainsKey(race))
      {
        return 0;
      }

      return Effects.newcomersRaceBonus[race];
    }

    /// <summary>
    /// The flag is recomputed from the owner count, so it stays true while any owner remains
    /// registered.
    /// </summary>
    public void GrantGladeInfo(string owner)
    {
      Effects.gladeInfoOwners.Add(owner);
      GladeInfo.Value = Effects.gladeInfoOwners.Count > 0;
    }

    public void RemoveGladeInfo(string owner)
    {
      Effects.gladeInfoOwners.Remove(owner);
      GladeInfo.Value = Effects.gladeInfoOwners.Count > 0;
    }

    /// <summary>
    /// Each stored name has to resolve to an ExtraGladeEffectModel; any other effect type makes the
    /// cast throw.
    /// </summary>
    public GladeLevel[] GetExtraGlades()
    {
      return Effects.extraGladesEffects.Select(name => ((ExtraGladeEffectModel)Serviceable.Settings.GetEffect(name)).glade).ToArray();
    }

    public void GrantTraderSellPriceRate(string goodName, float amount)
    {
      if (!Effects.traderSellPriceRates.ContainsKey(goodName))
      {
        Effects.traderSellPriceRates.Add(goodName, 0);
      }

      Effects.traderSellPriceRates[goodName] += amount;
    }

    public float GetTraderSellPriceFor(string goodName)
    {
      return GetTraderSellPriceFor(Serviceable.Settings.GetGood(goodName));
    }

    /// <summary>
    /// Global effect and meta perk rates are summed with an optional per-good rate, and the clamped
    /// total scales the good's base sell value. For example a value of 10 with rates 1 + 0.1 + 0.2
    /// gives 13 when 1.3 is within the bounds.
    /// </summary>
    public float GetTraderSellPriceFor(GoodModel good)
    {
      float rate = Effects.traderGlobalSellPriceRate + MetaPerks.traderSellPriceBonusRates;

      if (Effects.traderSellPriceRates.ContainsKey(good.Name))
      {
        rate += Effects.traderSellPriceRates[good.Name];
      }

      return good.tradingSellValue * Mathf.Clamp(
          rate, Serviceable.Settings.minTradingSellValueRate, Serviceable.Settings.maxTradingSellValueRate);
    }

    public void GrantTradersIntervalRate(float amount)
    {
      Effects.tradersIntervalRate += amount;
    }

    /// <summary>
    /// The effect rate and the meta perk rate are added before clamping, so the clamp limits their
    /// combined value.
    /// </summary>
    public float GetTraderIntervalRate()
    {
      return Mathf.Clamp(
        Effects.tradersIntervalRate + MetaPerks.tradersIntervalBonusRate,
          Serviceable.Settings.minTraderIntervalRate,
          Serviceable.Settings.maxTraderIntervalRate
        );
    }

    public float GetNewcomersIntervalRate()
    {
      return Mathf.Clamp(Effects.newcomersIntervalRate,
        Serviceable.Settings.minNewcomersIntervalRate,
        Serviceable.Settings.maxNewcomersIntervalRate
      );
    }

    /// <summary>
    /// Adding a blocker turns the flag false whenever at least one blocker is registered.
    /// </summary>
    public void BlockDangerousGladesInfo(string owner)
    {
      Effects.dangerousGladeInfoBlocksOwners.Add(owner);
      DangerousGladeInfo.Value = Effects.dangerousGladeInfoBlocksOwners.Count == 0;
    }

    public void RemoveDangerousGladeInfoBlock(string owner)
    {
      Effects.dangerousGladeInfoBlocksOwners.Remove(owner);
      DangerousGladeInfo.Value = Effects.dangerousGladeInfoBlocksOwners.Count == 0;
    }

    /// <summary>
    /// Pause blocks have no reactive flag or event; callers poll IsPauseBlocked.
    /// </summary>
    public void BlockPause(string owner)
    {
      Effects.pauseBlockOwners.Add(owner);
    }

    public void RemovePauseBlock(string owner)
    {
      Effects.pauseBlockOwners.Remove(owner);
    }

    public bool IsPauseBlocked()
    {
      return Effects.pauseBlockOwners.Count > 0;
    }

    /// <summary>
    /// Recomputing from the count keeps the flag true until the last blocking owner is removed.
    /// </summary>
    public void BlockHearthSacrifice(string owner)
    {
      Effects.hearthSacrificeBlockOwners.Add(owner);
      IsHearthSacrificeBlocked.Value = Effects.hearthSacrificeBlockOwners.Count > 0;
    }

    public void RemoveHearthSacrificeBlock(string owner)
    {
      Effects.hearthSacrificeBlockOwners.Remove(owner);
      IsHearthSacrificeBlocked.Value = Effects.hearthSacrificeBlockOwners.Count > 0;
    }

    public void BlockVillagerDeathEffect(string owner)
    {
      Effects.villagerDeathEffectBlockOwners.Add(owner);
      IsVillagerDeathEffectBlocked.Value = Effects.villagerDeathEffectBlockOwners.Count > 0;
    }

    public void RemoveVillagerDeathEffectBlock(string owner)
    {
      Effects.villagerDeathEffectBlockOwners.Remove(owner);
      IsVillagerDeathEffectBlocked.Value = Effects.villagerDeathEffectBlockOwners.Count > 0;
    }

    public void GrantVillagerPerk(string perk)
    {
      Effects.villagersGlobalPerks.Add(perk);
    }

    public void RemoveVillagerPerk(string perk)
    {
      Effects.villagersGlobalPerks.Remove(perk);
    }

    /// <summary>
    /// A building with no entry gets a new empty list before the perk is added.
    /// </summary>
    public void GrantBuildingPerk(string building, string perk)
    {
      if (!Effects.buildingsGlobalPerks.ContainsKey(building))
      {
        Effects.buildingsGlobalPerks.Add(building, new List<string>());
      }
      Effects.buildingsGlobalPerks[building].Add(perk);
    }

    /// <summary>
    /// An empty list is created here too, so after a removal GetPerksFor returns an empty list for
    /// that building rather than null.
    /// </summary>
    public void RemoveBuildingPerk(string building, string perk)
    {
      if (!Effects.buildingsGlobalPerks.ContainsKey(building))
      {
        Effects.buildingsGlobalPerks.Add(building, new List<string>());
      }
      Effects.buildingsGlobalPerks[building].Remove(perk);
    }

    /// <summary>
    /// Only the effect ratio is clamped; the base value passed in is then scaled by it.
    /// </summary>
    public float GetResolveToReputationRatio(float baseValue)
    {
      return baseValue * Mathf.Clamp(
        Effects.resolveToReputationRatio,
        Serviceable.Settings.minResolveToReputationRate,
        Serviceable.Settings.maxResolveToReputationRate
      );
    }

    public void GrantChanceForExtraConsumption(string needCategory, float amount)
    {
      Effects.chanceForExtraConsumption.Change(needCategory, amount);
    }

    public void GrantChanceForNoConsumption(string needCategory, float amount)
    {
      Effects.chanceForNoConsumption.Change(needCategory, amount);
    }

    /// <summary>
    /// Extra consumption combines the villager's own perk chance with the global per-category
    /// chance, while no-consumption below uses only the global chance.
    /// </summary>
    public float GetChanceForExtraConsumption(Villager villager, string needCategory)
    {
      return villager.state.perks.chanceForExtraConsumption + Effects.chanceForExtraConsumption.GetSafe(needCategory); 
    }

    public float GetChanceForNoConsumption(string needCategory)
    {
      return Effects.chanceForNoConsumption.GetSafe(needCategory);
    }

    /// <summary>
    /// At least one order option is always offered, whatever the bonus.
    /// </summary>
    public int GetOrdersOptionsAmount(int baseAmount)
    {
      return Mathf.Max(1, baseAmount + Effects.bonusOrdersOptions);
    }

    /// <summary>
    /// Timed orders can drop to zero but never below.
    /// </summary>
    public int GetTimedOrdersAmount(int baseAmount)
    {
      return Mathf.Max(0, baseAmount + Effects.bonusTimedOrdersAmount);
    }

    /// <summary>
    /// The trader's base slots plus effect and meta bonuses are clamped to the merch slot bounds
    /// from Settings.
    /// </summary>
    public int GetTraderMerchsAmount(TraderModel trader)
    {
      return Mathf.Clamp(
        trader.baseMerchandiseAmount
        + Effects.bonusTraderMerchSlots
        + MetaPerks.bonusTraderMerchSlots,
        Serviceable.Settings.minMerchSlots,
        Serviceable.Settings.maxMerchSlots
      );
    }

    public float GetFuelRate()
    {
      return Mathf.Clamp(
       Effects.fuelConsumptionSpeed + MetaPerks.fuelConsumptionBonusRate,
        Serviceable.Settings.minFuelConsumptionRate,
        Serviceable.Settings.maxFuelConsumptionRate
      );
    }

    /// <summary>
    /// This rate uses the fuel consumption bounds from Settings, the same bounds as GetFuelRate.
    /// </summary>
    public float GetHearthSacraficeRate()
    {
      return Mathf.Clamp(
        Effects.hearthSacraficeTimeRate + MetaPerks.hearthSacraficeTimeBonusRate,
        Serviceable.Settings.minFuelConsumptionRate,
        Serviceable.Settings.maxFuelConsumptionRate
      );
    }

    public float GetLeavingRate()
    {
      return Mathf.Clamp(
        Effects.leavingRate,
        Serviceable.Settings.minLeavingRate,
        Serviceable.Settings.maxLeavingRate
      );
    }

    /// <summary>
    /// Burning time is divided by the clamped fuel rate; for example 30 seconds at a rate of 1.5
    /// gives 20 seconds.
    /// </summary>
    public float GetBurningTime(GoodModel good)
    {
      return good.burningTime / GetFuelRate();
    }

    public float GetNewcomersGoodsRate()
    {
      // Unlike most rates here, this sum is not clamped.
      return Effects.newcommersGoodsRate + MetaPerks.newcommersGoodsBonusRate;
    }

    public float GetConstructionRate()
    {
      return Mathf.Clamp(
        Effects.constructionSpeed + MetaPerks.constructionSpeedBonusRate,
        Serviceable.Settings.minConstructionSpeedRate,
        Serviceable.Settings.maxConstructionSpeedRate
      );
    }

    /// <summary>
    /// The dangerous-only bonus is stored apart and is added later only for relics whose model is
    /// dangerous.
    /// </summary>
    public void GrantRelicsWorkingRate(float amount, bool dangerousOnly)
    {
      if (dangerousOnly)
      {
        Effects.relicsBonusDangerousWorkingTimeRate += amount;
      }
      else
      {
        Effects.relicsWorkingTimeRate += amount;
      }
    }

    public void GrantRelicsWorkingRate(float amount, LabelModel label)
    {
      Effects.relicsWorkingTimeRateByLabel.Change(label.Name, amount);
    }

    /// <summary>
    /// Working time is base time divided by the clamped rate; for example 100 seconds at a rate of
    /// 2 gives 50 seconds.
    /// </summary>
    public float GetRelicWorkingTime(float baseTime, Relic relic)
    {
      return baseTime * (1f / Mathf.Clamp(
        GetRelicsWorkingRate(relic),
        Serviceable.Settings.minRelicsWorkingTimeRate,
        Serviceable.Settings.maxRelicsWorkingTimeRate
      ));
    }

    /// <summary>
    /// Sums the dangerous bonus (0 for safe relics), the relic's own bonus, the global effect and
    /// meta bonuses, and the bonus for the relic's label.
    /// </summary>
    private float GetRelicsWorkingRate(Relic relic)
    {
      float dangerousBonus = relic.model.IsDangerous ? Effects.relicsBonusDangerousWorkingTimeRate : 0;
      return dangerousBonus + relic.state.bonusWorkingTimeRate + Effects.relicsWorkingTimeRate + MetaPerks.relicsWorkingSpeedBonusRate
        + Effects.relicsWorkingTimeRateByLabel.GetSafe(relic.model.label.Name);
    }

    public float GetGracePeriod()
    {
      return Serviceable.BiomeService.Reputation.baseGracePeriod + Effects.bonusGracePeriod + MetaPerks.bonusGracePeriod;
    }

    /// <summary>
    /// The total cost rate is stored, and subscribers receive only this grant's amount.
    /// </summary>
    public void GrantConstructionCostRate(float amount)
    {
      Effects.constructionCost += amount;
      OnConstructionCostsChanged.OnNext(amount);
    }

    public float GetConstructionCostRate()
    {
      return Effects.constructionCost;
    }

    /// <summary>
    /// Clamp01 keeps the refund rate between 0 and 1, so it can never refund more than the full
    /// amount.
    /// </summary>
    public float GetBuildingRefundRate(float baseRate)
    {
      return Mathf.Clamp01(baseRate + Effects.bonusBuildingsRefundRate);
    }

    /// <summary>
    /// The blackboard is notified only when this add leaves exactly one lock, i.e. when trade
    /// becomes blocked. Later owners change the count but send nothing.
    /// </summary>
    public void BlockTrade(string owner)
    {
      Effects.traderLocks.Add(owner);
      if (Effects.traderLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnTraderBlocked.OnNext(true);
      }
    }

    /// <summary>
    /// False is sent whenever the collection is empty after the remove, which also happens when
    /// removing from a collection that was already empty.
    /// </summary>
    public void RemoveTradeBlock(string owner)
    {
      Effects.traderLocks.Remove(owner);
      if (Effects.traderLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnTraderBlocked.OnNext(false);
      }
    }

    public bool IsTradeBlocked()
    {
      return Effects.traderLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the routes channel.
    /// </summary>
    public void BlockTradeRoutes(string owner)
    {
      Effects.routesLocks.Add(owner);
      if (Effects.routesLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnRoutesBlocked.OnNext(true);
      }
    }

    public void RemoveTradeRoutesBlock(string owner)
    {
      Effects.routesLocks.Remove(owner);
      if (Effects.routesLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnRoutesBlocked.OnNext(false);
      }
    }

    public bool AreTradeRoutesBlocked()
    {
      return Effects.routesLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the orders channel.
    /// </summary>
    public void BlockOrders(string owner)
    {
      Effects.ordersLocks.Add(owner);
      if (Effects.ordersLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnOrdersBlocked.OnNext(true);
      }
    }

    public void RemoveOrdersBlock(string owner)
    {
      Effects.ordersLocks.Remove(owner);
      if (Effects.ordersLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnOrdersBlocked.OnNext(false);
      }
    }

    public bool AreOrdersBlocked()
    {
      return Effects.ordersLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the leaving channel.
    /// </summary>
    public void BlockLeaving(string owner)
    {
      Effects.leavingLocks.Add(owner);
      if (Effects.leavingLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnLeavingBlocked.OnNext(true);
      }
    }

    public void RemoveLeavingBlock(string owner)
    {
      Effects.leavingLocks.Remove(owner);
      if (Effects.leavingLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnLeavingBlocked.OnNext(false);
      }
    }

    public bool IsLeavingBlocked()
    {
      return Effects.leavingLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the reputation-from-resolve channel.
    /// </summary>
    public void BlockReputationFromResolve(string owner)
    {
      Effects.reputationFromResolveLocks.Add(owner);
      if (Effects.reputationFromResolveLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnReputationFromResolveBlocked.OnNext(true);
      }
    }

    public void RemoveReputationFromResolveBlock(string owner)
    {
      Effects.reputationFromResolveLocks.Remove(owner);
      if (Effects.reputationFromResolveLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnReputationFromResolveBlocked.OnNext(false);
      }
    }

    public bool IsReputationFromResolveBlocked()
    {
      return Effects.reputationFromResolveLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the favoring channel.
    /// </summary>
    public void BlockFavoring(string owner)
    {
      Effects.favoringLocks.Add(owner);
      if (Effects.favoringLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnFavoringBlocked.OnNext(true);
      }
    }

    public void RemoveFavoringBlock(string owner)
    {
      Effects.favoringLocks.Remove(owner);
      if (Effects.favoringLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnFavoringBlocked.OnNext(false);
      }
    }

    public bool IsFavoringBlocked()
    {
      return Effects.favoringLocks.Count > 0;
    }

    /// <summary>
    /// Same transition-only notification as trade locks, on the consumption control channel.
    /// </summary>
    public void BlockConsumptionControl(string owner)
    {
      Effects.consumptionControlLocks.Add(owner);
      if (Effects.consumptionControlLocks.Count == 1)
      {
        Serviceable.GameBlackboardService.OnConsumptionControlBlocked.OnNext(true);
      }
    }

    public void RemoveConsumptionControlBlock(string owner)
    {
      Effects.consumptionControlLocks.Remove(owner);
      if (Effects.consumptionControlLocks.Count == 0)
      {
        Serviceable.GameBlackboardService.OnConsumptionControlBlocked.OnNext(false);
      }
    }

    public bool IsConsumptionControlBlocked()
    {
      return Effects.consumptionControlLocks.Count > 0;
    }

    /// <summary>
    /// Moving locks, all-buildings enablers and trader attack penalty locks raise no events; their
    /// state is only read through the matching query methods.
    /// </summary>
    public void BlockBuildingsMoving(string owner)
    {
      Effects.movingBuildingsLocks.Add(owner);
    }

    public void RemoveBuildingsMovingBlock(string owner)
    {
      Effects.movingBuildingsLocks.Remove(owner);
    }

    public bool IsMovingBuildingsBlocked()
    {
      return Effects.movingBuildingsLocks.Count > 0;
    }

    public void EnableAllBuildingsMoving(string owner)
    {
      Effects.movingAllBuildingsEnablers.Add(owner);
    }

    public void RemoveAllBuildingsMovingEnabler(string owner)
    {
      Effects.movingAllBuildingsEnablers.Remove(owner);
    }

    public bool IsMovingAllBuildingsEnabled()
    {
      return Effects.movingAllBuildingsEnablers.Count > 0;
    }

    public void BlockTraderAttackPenalties(string owner)
    {
      Effects.traderAttackPenaltiesLocks.Add(owner);
    }

    public void RemoveTraderAttackPenaltiesBlock(string owner)
    {
      Effects.traderAttackPenaltiesLocks.Remove(owner);
    }

    public bool AreTraderAttackPenaltiesBlocked()
    {
      return Effects.traderAttackPenaltiesLocks.Count > 0;
    }

    public void GrantTradeRoutesSpeed(float amount)
    {
      Effects.tradeRoutesSpeed += amount;
    }

    public float GetTradeRoutesSpeed()
    {
      return Mathf.Clamp(
        Effects.tradeRoutesSpeed,
        Serviceable.Settings.minTradeRoutesSpeed,
        Serviceable.Settings.maxTradeRoutesSpeed
      );
    }

    /// <summary>
    /// A non-positive clamped speed returns float.MaxValue, which treats the route as never
    /// arriving and avoids dividing by zero. Otherwise, for example, 100 seconds at a speed of 1.25
    /// gives 80 seconds.
    /// </summary>
    public float GetTradeRoutesTravelTime(float baseTime)
    {
      if (GetTradeRoutesSpeed() <= 0)
      {
        return float.MaxValue;
      }

      return baseTime / GetTradeRoutesSpeed();
    }

    public void GrantHousesCapacity(int amount, HouseModel house)
    {
      Effects.housesBonusCapacity.Change(house.Name, amount);
    }

    public void GrantGlobalHousesCapacity(int amount)
    {
      Effects.globalHousesBonusCapacity += amount;
    }

    /// <summary>
    /// Adds the model's places, the per-house state bonus, the global bonus and the bonus for this
    /// house name, floored at 0.
    /// </summary>
    public int GetHouseCapacity(House house)
    {
      return Mathf.Max(0,
        house.model.housingPlaces
        + house.state.bonusCapacity
        + Effects.globalHousesBonusCapacity
        + Effects.housesBonusCapacity.GetSafe(house.Name));
    }

    /// <summary>
    /// Has only the model, so the per-instance state bonus is left out; otherwise it is the same
    /// sum as for a placed house.
    /// </summary>
    public int GetHouseCapacity(HouseModel house)
    {
      return Mathf.Max(0, house.housingPlaces
       + Effects.globalHousesBonusCapacity
       + Effects.housesBonusCapacity.GetSafe(house.Name));
    }

    /// <summary>
    /// The hearth always has at least 1 max HP, even with a large negative bonus.
    /// </summary>
    public int GetHearthMaxHP()
    {
      return Mathf.Max(1, Serviceable.Settings.blightConfig.hearthBaseHP + Effects.hearthBonusHP);
    }

    public float GetHearthRange(float baseRange)
    {
      return Mathf.Clamp(baseRange + Effects.bonusHearthRange, Serviceable.Settings.minHearthRange, Serviceable.Settings.maxHearthRange);
    }

    public float GetProfessionBonusSpeed(string profession)
    {
      return Effects.professionsBonusSpeed.GetSafe(profession);
    }

    public void GrantRelicsExtraRewardsChance(float amount, bool dangerousOnly)
    {
      if (dangerousOnly)
      {
        Effects.relicsDangerousExtraRewardsChance += amount;
      }
      else
      {
        Effects.relicsExtraRewardsChance += amount;
      }
    }

    public void GrantRelicsExtraRewardsChance(float amount, LabelModel relicLabel)
    {
      Effects.relicsExtraRewardsChanceBonusByLabel.Change(relicLabel.Name, amount);
    }

    /// <summary>
    /// The dangerous bonus counts only for dangerous relics. The total is floored at 0 but has no
    /// upper cap, so it can go above 1.
    /// </summary>
    public float GetRelicExtraRewardsChance(Relic relic)
    {
      bool isDangerous = relic.model.IsDangerous;
      return Mathf.Max(0, (isDangerous ? Effects.relicsDangerousExtraRewardsChance : 0)
        + Effects.relicsExtraRewardsChance 
        + Effects.relicsExtraRewardsChanceBonusByLabel.GetSafe(relic.model.label.Name));
    }

    /// <summary>
    /// Returns a new Good rather than changing the one passed in; the amount is floored at 0.
    /// </summary>
    public Good GetTradeRoutesRewards(Good baseReward)
    {
      return new Good(baseReward.name, Mathf.Max(0, baseReward.amount + Effects.bonusTradeRoutesRewards));
    }

    public Good GetTradeRoutesFuel(Good baseFuel)
    {
      return new Good(baseFuel.name, Mathf.Max(0, baseFuel.amount + Effects.bonusTradeRoutesFuel));
    }

    /// <summary>
    /// The footprint rate is scaled by 1 plus the bonus; for example 2 with a bonus of 0.5 gives 3,
    /// and a bonus below -1 is floored to 0.
    /// </summary>
    public float GetBlightRate()
    {
      return Mathf.Max(0, Serviceable.ConditionsService.GetBlightFootprintRate() * (1 + Effects.globalBlightRateBonus));
    }

    /// <summary>
    /// Base corruption times the condition's corruption rate times 1 plus the bonus, clamped to the
    /// per-cyst bounds.
    /// </summary>
    public float GetCorruptionPerCyst()
    {
      return Mathf.Clamp(
        Serviceable.Settings.blightConfig.corruptioPerCystPerSecond
        * Serviceable.ConditionsService.GetBlightCoruptionRate()
        * (1 + Effects.bonusHearthCorruptionRate),
        Serviceable.Settings.minCorruptionPerCystPerSecond,
        Serviceable.Settings.maxCorruptionPerCystPerSecond);
    }

    public float GetCystBurningTime(float baseTime)
    {
      return Mathf.Max(0, baseTime + Effects.bonusCystBurningTime);
    }

    public float GetResolveNegativeChangePerSec(float baseValue)
    {
      return Mathf.Max(0, baseValue * Effects.resolveNegativeChangeRate);
    }

    public float GetEnginesBlightRate()
    {
      return Mathf.Max(0, Effects.enginesBlightRate);
    }

    /// <summary>
    /// The water needed is divided by the product of blight and engine rates and rounded; for
    /// example 10 over 2 × 0.5 gives 10. A non-positive product returns int.MaxValue instead of
    /// dividing.
    /// </summary>
    public int GetWaterPerCyst()
    {
      float blightRate = GetBlightRate() * GetEnginesBlightRate();
      if (blightRate <= 0)
      {
        return int.MaxValue;
      }
      
      return Mathf.RoundToInt(Serviceable.Settings.rainpunkConfig.waterPerCyst / blightRate);
    }

    /// <summary>
    /// Unlike the other subjects, this one publishes the resulting total of picks.
    /// </summary>
    public void GrantWildcardPick(int amount)
    {
      Effects.wildcardPicks += amount;
      WildcardPicksChanged.OnNext(Effects.wildcardPicks);
    }

    public int GetWildcardPicksLeft()
    {
      return Effects.wildcardPicks;
    }

    /// <summary>
    /// No floor is applied, so a large negative bonus can make the result negative.
    /// </summary>
    public int GetCorruptionPerRemovedCyst(int baseValue)
    {
      return baseValue + Effects.bonusCorruptionPerRemovedCyst;
    }

    /// <summary>
    /// Season change locks raise no event; IsSeasonChangeBlocked is polled.
    /// </summary>
    public void BlockSeasonChange(string owner)
    {
      Effects.seasonChangeLocks.Add(owner);
    }

    public void RemoveSeasonChangeBlock(string owner)
    {
      Effects.seasonChangeLocks.Remove(owner);
    }

    public bool IsSeasonChangeBlocked()
    {
      return Effects.seasonChangeLocks.Count > 0;
    }

    /// <summary>
    /// Only reads the stored flag; nothing in this class sets it.
    /// </summary>
    public bool IsAltarActive()
    {
      return Effects.altarActive;
    }

    /// <summary>
    /// The stack limit is never lower than 1.
    /// </summary>
    public int GetMaxStacksFor(HearthSacrificeRecipe recipe)
    {
      return Mathf.Max(1, recipe.maxLevel + Effects.bonusSacrificeStacks);
    }

    public bool CanSaveVillager()
    {
      return villagerEffectsHelper.CanSaveVillager();
    }

    public void SaveVillager(Villager villager, VillagerLossType lossType, string reasonKey)
    {
      villagerEffectsHelper.SaveVillager(villager, lossType, reasonKey);
    }

    /// <summary>
    /// Duplicates are removed first, and the separator is left out only after the last distinct
    /// name; for example ["a", "b", "a"] gives the display names for a and b joined by one comma.
    /// </summary>
    public string GetEffectsDisplayList(List<string> effects)
    {
      System.Text.StringBuilder text = new System.Text.StringBuilder();
      List<string> distinctEffects = effects.Distinct().ToList();
      foreach (string effectName in distinctEffects)
      {
        text.Append(GetBlockingEffectDisplayName(effectName));
        if (effectName != distinctEffects.Last())
        {
          text.Append(", ");
        }
      }

      return text.ToString();
    }

    /// <summary>
    /// Falls back to the generic "other" text when the effect lookup gives null or its display name
    /// key fails IsNotNone.
    /// </summary>
    private string GetBlockingEffectDisplayName(string effectName)
    {
      EffectModel effect = Serviceable.Settings.GetEffect(effectName);
      if (effect != null && effect.DisplayNameKey.IsNotNone())
      {
        return effect.DisplayName;
      }

      return GetText(Texts.Other);
    }

    /// <summary>
    /// Positive and negative effects keep separate counters, but both go through one subject that
    /// carries only the change and not which side it applied to.
    /// </summary>
    public void ChangeSeasonalEffectsMinHostility(int change, bool positiveEffects)
    {
      if (positiveEffects)
      {
        Effects.positiveSeasonalEffectsMinHostilityChange += change;
      }
      else
      {
        Effects.negativeSeasonalEffectsMinHostilityChange += change;
      }

      OnSeasonalEffectsMinHostilityChanged.OnNext(change);
    }

    /// <summary>
    /// The per-reputation increase never drops below 1.
    /// </summary>
    public float GetReputationTresholdIncreasePerReputation(RaceModel race)
    {
      return Mathf.Max(1, race.reputationTresholdIncreasePerReputation + Effects.bonusGlobalReputationTresholdIncrease);
    }

    /// <summary>
    /// Returns null for a building that has never had a perk granted or removed, so callers must
    /// check for null. The stored list itself is returned, so changes to it change the state.
    /// </summary>
    public List<string> GetPerksFor(BuildingModel building)
    {
      if (!Effects.buildingsGlobalPerks.ContainsKey(building.Name))
      {
        return null;
      }
      return Effects.buildingsGlobalPerks[building.Name];
    }
  }
}
