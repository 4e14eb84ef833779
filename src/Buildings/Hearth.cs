/*
 * Runs a hearth building that burns fuel over time, serves villager needs from the main storage,
 * gathers corruption and runs sacrifice effects paid for in goods. SetUp caches recipes and
 * subscribes to the effect, blight and calendar streams, and Restore also rebuilds the area and
 * the sacrifice view. Each slow update drains fuel, moves the ignite and die-down state along,
 * refreshes the view and sound, and then charges active sacrifices. The area set of in-range
 * fields is rebuilt on place, move, completion and restore, and range and spacing checks read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Effects;
using Rendania.Controller.Utils;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Services;
using Rendania.Services.Monitors;
using Rendania.View;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class Hearth : ProductionBuilding, INeedProvider
    {
        public HearthState state;
        public HearthModel model;

        public HearthView view;

        /// <summary>
        /// Maps each need whose recipes consume a good to its candidate goods, with one entry per
        /// recipe. Needs whose recipes consume nothing go to freeNeedsCache instead.
        /// </summary>
        private readonly Dictionary<NeedModel, List<Good>> needsCache = new();
        private readonly List<NeedModel> freeNeedsCache = new();
        /// <summary>
        /// Fields inside the hearth's range, filled by RecalculateArea. Range checks and hearth
        /// spacing read only this set, so it holds old fields until the next rebuild.
        /// </summary>
        private HashSet<Vector2Int> area = new();
        /// <summary>
        /// Set once the looped fire sound starts. ShouldStopSound clears it when the fire goes out,
        /// so the loop can start again.
        /// </summary>
        private bool isPlayingSound = false;

        public Building Building => this;
        public bool RequireEntrance => false;
        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        protected override ProductionBuildingView ProductionView => view;
        public override ProductionBuildingState ProductionBuildingState => state;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;

        /// <summary>
        /// RefreshNeedsCache reads model.recipes, so the model must be assigned first. AddTo ties
        /// each subscription to this component's lifetime.
        /// </summary>
        public void SetUp(HearthModel model, HearthState state)
        {
            this.model = model;
            this.state = state;

            RefreshNeedsCache();
            PrepareForEvents();
        }

        public void Restore(HearthModel model, HearthState state)
        {
            SetUp(model, state);

            RestoreBuilding();
            RecalculateArea();
            UpdateSacraficeView();
        }

        /// <summary>
        /// Scans a square of offsets around Field and keeps the fields inside the graph whose
        /// distance to the shifted center is below the range. With a range of 10.5, min is
        /// floor(-10.5) = -11 and max is ceil(11.5) = 12, so offsets -11 to 11 are checked, a 23 by
        /// 23 square.
        /// </summary>
        private void RecalculateArea()
        {
            area.Clear();
            var center = new Vector2(Center.x, Center.z);
            var min = Mathf.FloorToInt(-GetRange());
            var max = Mathf.CeilToInt(GetRange() + 1);
            for (int x = min; x < max; x++)
            {
                for (int z = min; z < max; z++)
                {
                    var field = Field + new Vector2Int(x, z);
                    if (IsInsideGraph(field.x, field.y) && Vector2.Distance(center + Constants.MinusFieldCenter, field) < GetRange())
                        area.Add(field);
                }
            }
        }

        private void RefreshNeedsCache()
        {
            needsCache.Clear();
            freeNeedsCache.Clear();
            // A need can appear in several recipes. Each consuming recipe adds its good to that
            // need's list, so serving can pick any of them.
            foreach (var recipe in model.recipes)
            {
                if (!recipe.isGoodConsumed)
                {
                    freeNeedsCache.Add(recipe.servedNeed);
                    continue;
                }
                if (!needsCache.ContainsKey(recipe.servedNeed))
                    needsCache.Add(recipe.servedNeed, new List<Good>());
                needsCache[recipe.servedNeed].Add(recipe.isGoodConsumed ? recipe.requiredGood.ToGood() : Good.None);
            }
        }

        private void PrepareForEvents()
        {
            GameMB.EffectsService.IsHearthSacrificeBlocked.Subscribe(OnHearthSacrificeBlockChanged).AddTo(this);
            GameMB.EffectsService.OnSacrificeStacksChanged.Subscribe(OnSacrificeStacksChanged).AddTo(this);
            GameMB.GameBlackboardService.OnBlightCystBurned.Subscribe(OnCystBurned).AddTo(this);
            GameMB.CalendarService.OnSeasonChanged.Subscribe(OnSeasonChanged).AddTo(this);
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            UpdateWorkersIndicator();
        }

        /// <summary>
        /// Fuel is drained and ignition events are raised before the view and sound read
        /// burningTimeLeft.
        /// </summary>
        protected override void OnSlowUpdate()
        {
            base.OnSlowUpdate();
            UpdateFuel();
            UpdateView();
            UpdateFireSound();
            UpdateSacrificeEffects();
        }

        private void OnFireIgnited()
        {
            GameMB.GameBlackboardService.OnHearthIgnited.OnNext(this);
        }

        private void OnFireDiedDown()
        {
            GameMB.GameBlackboardService.OnHearthDiedDown.OnNext(this);
            PublishWentDownNews();
        }

        private void PublishWentDownNews()
        {
            // News goes out only for the main hearth, and only when both the monitor config and
            // the player's fire-down alert preference are on.
            if (MB.Settings.monitorsConfig.fireDownActive && MB.ClientPrefsService.AlertsFireDown.Value && IsMainHearth())
                GameMB.NewsService.PublishNews(CreateExtinguishedNews(), AlertSeverity.Critical, MB.Settings.monitorsConfig.fireDownIcon, this);
        }

        private string CreateExtinguishedNews() => GetText("GameAlerts_HearthDown_Alert");

        private void UpdateView()
        {
            // Fraction of a full fire, from 0 to 1, because burningTimeLeft is clamped to the
            // range from 0 to maxBurningTime.
            view.ShowFire(state.burningTimeLeft / model.maxBurningTime);
            view.ShowHavingFuel(!IsFireLow());
            view.ShowHub(state.hubIndex);
        }

        public bool IsFireLow()
        {
            return state.burningTimeLeft < model.minTimeToShowNoFuel;
        }

        private void UpdateFireSound()
        {
            // Starts the loop at most once per burning spell; the stop callback decides when it
            // ends.
            if (isPlayingSound || state.burningTimeLeft <= 0)
                return;

            isPlayingSound = true;
            MB.SoundsManager.Play3DLoopedSoundEffect(MB.Sounds.Hearth, Position, ShouldStopSound);
        }

        private bool ShouldStopSound()
        {
            if (Destroyed)
                return true;
            // The flag is cleared only on burn-out, which lets UpdateFireSound restart the loop
            // after the fire is lit again.
            var res = Destroyed || state.burningTimeLeft <= 0;
            if (res)
                isPlayingSound = false;
            return res;
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearWorkers();
            ClearCarts();
            // Only finished hearths announce their removal, and only placed ones have their state
            // unregistered.
            if (state.finished)
                GameMB.GameBlackboardService.HearthRemoved.OnNext(this);
            if (state.placed)
                GameMB.StateService.Unregister(state);
        }

        private void ClearWorkers()
        {
            foreach (var id in state.workers)
            {
                // Ids of zero or below mark empty work slots.
                if (id <= 0)
                    continue;
                this.GetVillagerRole<FireKeeper>(id).ReactToDestroyedHearth();
            }
        }

        protected override void OnPicked()
        {
            HearthPanel.Instance.Show(this);
            view.RequestHearthsArea();
        }

        protected override void OnUnpick()
        {
            view.ReleaseHearthsArea();
        }

        public void ShowEating()
        {
            view.ShowEating();
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlacingCanceled()
        {
            view.ShowPlacingCanceled();
        }

        protected override void OnPlaced()
        {
            RecalculateArea();
            view.ShowPlaced();
        }

        protected override void OnMakingCompleted()
        {
            RecalculateArea();
        }

        protected override void OnMoved()
        {
            RecalculateArea();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        /// <summary>
        /// Shows the no-workers marker only for a finished, awake hearth with no workers.
        /// </summary>
        protected override void UpdateWorkersIndicator() => view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        protected override bool IsBuildingIdle() => false;

        public bool IsInRange(Building building) => IsInRange(building.Field, building.Size);

        /// <summary>
        /// Every field of the footprint must be in area. A 2 by 2 building at (5,5) needs (5,5),
        /// (6,5), (5,6) and (6,6) all inside.
        /// </summary>
        public bool IsInRange(Vector2Int field, Vector2Int size)
        {
            for (int x = field.x; x < field.x + size.x; x++)
            for (int y = field.y; y < field.y + size.y; y++)
                if (!IsInRange(new Vector2Int(x, y)))
                    return false;

            return true;
        }
        public bool IsInRange(Vector2Int field) => area.Contains(field);

        public override bool CanBePlacedOn(Field field)
        {
            return base.CanBePlacedOn(field)
                   && !IsTooCloseToOtherHearth();
        }

        private bool IsTooCloseToOtherHearth()
        {
            // A hearth that is already placed never counts as too close.
            if (state.placed)
                return false;

            // Rebuilds area at the candidate position, then fails if any of its fields lies inside
            // any registered hearth's area. The test is overlap of areas, not distance between
            // centers.
            RecalculateArea();
            foreach (var hearth in GameMB.StateService.Buildings.hearths)
            {
                var otherHearth = GameMB.BuildingsService.GetBuildingOrConstruction(hearth.id) as Hearth;
                foreach (var field in area)
                {
                    if (otherHearth.IsInRange(field))
                        return true;
                }
            }

            return false;
        }

        public void AddCoruption(float amount)
        {
            state.corruption += amount;
            view.ShowCoruptionLevel(GetCorruptionRate(), GameMB.BlightService.GetGlobalActiveCysts());
            // Once corruption exceeds the max HP from effects, Corrupt resets it to zero and
            // applies the blight corruption effect. With a max of 100, corruption at 95 plus 10
            // reaches 105 and triggers it.
            if (state.corruption > GameMB.EffectsService.GetHearthMaxHP())
                Corrupt();
        }

        private void Corrupt()
        {
            state.corruption = 0;
            view.ShowCorruption(this);
            MB.Settings.blightConfig.corruptionEffect.Apply(EffectContextType.Building, Id);
            GameMB.GameBlackboardService.OnHearthCorrupted.OnNext(this);
        }

        public void ResetCoruption()
        {
            state.corruption = 0;
            view.ShowCoruptionLevel(0, GameMB.BlightService.GetGlobalActiveCysts());
        }

        public float GetCorruptionRate()
        {
            return state.corruption / GameMB.EffectsService.GetHearthMaxHP();
        }

        private void OnCystBurned()
        {
            // Only the main hearth gathers corruption from burned cysts.
            if (!IsMainHearth())
                return;
            AddCoruption(GameMB.EffectsService.GetCorruptionPerRemovedCyst(MB.Settings.blightConfig.corruptionPerRemovedCyst));
        }

        public float GetRange() => GameMB.EffectsService.GetHearthRange(model.hubRange);

        public override bool CanSleep() => !state.finished;

        public void DeliverFuel(Good good)
        {
            DeliverFuel(good, MB.Settings.GetGood(good));
        }

        /// <summary>
        /// Adds the amount times the good's burn time per unit, capped at maxBurningTime. At 20
        /// left with a max of 30, two units of 8 give 36, which clamps to 30.
        /// </summary>
        private void DeliverFuel(Good good, GoodModel goodModel)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(goodModel.canBeBurned, $"Someone is trying to burn {good} in {this} but it's not flammable!");
            LogInfo(
                $"{this} will add {good} to the fire and increase its burn time from {state.burningTimeLeft} to {ClampBurningTime(good.amount * goodModel.burningTime)}");

            state.burningTimeLeft = ClampBurningTime(good.amount * goodModel.burningTime);
            state.lastFuel = good;
        }

        private void UpdateFuel()
        {
            UpdateBurnTime();
            UpdateIgnitionState();
        }

        private void UpdateBurnTime()
        {
            // The change is negated so the clamp subtracts. Time drains by the slow delta times
            // the effect fuel rate and stops at zero.
            state.burningTimeLeft = ClampBurningTime(-GetFireChange());
        }

        private float GetFireChange()
        {
            return GetSlowDeltaTime() * GameMB.EffectsService.GetFuelRate();
        }

        private float ClampBurningTime(float change)
        {
            return Mathf.Clamp(state.burningTimeLeft + change, 0, model.maxBurningTime);
        }

        /// <summary>
        /// wasIgnited detects the edges. Ignition fires once when fuel appears while the fire is in
        /// use, and die-down fires once when time reaches zero.
        /// </summary>
        private void UpdateIgnitionState()
        {
            if (WasFreshlyIgnited())
                FireIgnited();
            if (DidFireDownedDown())
                FireDownedDown();
        }

        private bool WasFreshlyIgnited() => state.isUsingFire && !state.wasIgnited && state.burningTimeLeft > 0;
        private bool DidFireDownedDown() => state.wasIgnited && state.burningTimeLeft <= 0;
        public bool IsFireOn() => state.burningTimeLeft > 0;

        /// <summary>
        /// Asserts that the value actually changes. Turning fire use on clears wasIgnited, so the
        /// next slow update with fuel raises the ignition event again.
        /// </summary>
        public void SetUsingFire(bool isUsing)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(isUsing != state.isUsingFire);
            state.isUsingFire = isUsing;
            if (isUsing)
                state.wasIgnited = false;
        }

        private void FireIgnited()
        {
            state.wasIgnited = true;
            OnFireIgnited();
        }

        private void FireDownedDown()
        {
            state.wasIgnited = false;
            // lastFuel is cleared so that it only ever names fuel that is burning now.
            state.lastFuel = Good.None;
            OnFireDiedDown();
        }

        public float GetBurnedTime()
        {
            return model.maxBurningTime - state.burningTimeLeft;
        }

        /// <summary>
        /// Free needs are always served; other needs require a recipe and an available good. The
        /// recipe check must come first, because HasGoodsToStart indexes needsCache and would throw
        /// for an unknown need.
        /// </summary>
        public bool CanServe(NeedModel need)
        {
            if (IsFree(need))
                return true;

            return HasRecipeFor(need)
                   && HasGoodsToStart(need);
        }

        public void Serve(Villager villager, NeedModel need)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(CanServe(need), $"{villager} is trying to lock place in {this} for {need} but it can't serve it now!");
            ConsumeGood(villager, need);
            OnNeedServed(need);
        }

        /// <summary>
        /// Free needs take nothing. Other needs take one base consumption plus any extra ones that
        /// are rolled.
        /// </summary>
        private void ConsumeGood(Villager villager, NeedModel need)
        {
            if (IsFree(need))
                return;
            Consume(villager, need);
            ConsumeExtra(villager, need);
        }

        private void ConsumeExtra(Villager villager, NeedModel need)
        {
            var count = GetExtraConsumptionsCount(villager, need);
            for (int i = 0; i < count; i++)
            {
                // Extra consumptions stop quietly when goods run out, so they never reach the
                // throw in GetRandomGoodFor.
                if (HasGoodsToStart(need))
                    Consume(villager, need);
            }
        }

        private int GetExtraConsumptionsCount(Villager villager, NeedModel need)
        {
            var chance = GameMB.EffectsService.GetChanceForExtraConsumption(villager, need.category.Name);
            // The whole part is guaranteed and the fractional part is rolled. A chance of 1.3
            // gives one extra consumption plus a 30% chance of a second.
            return (int)chance + (RNG.Roll(chance % 1) ? 1 : 0);
        }

        private void Consume(Villager villager, NeedModel need)
        {
            // Each consumption can be skipped by the no-consumption roll. Otherwise one random
            // available good is locked under the villager's id and then taken from main storage.
            if (RNG.Roll(GameMB.EffectsService.GetChanceForNoConsumption(need.category.Name)))
                return;
            GetStorage().Lock(villager.Id, GetRandomGoodFor(need));
            GetStorage().Take(villager.Id);
        }

        private void OnNeedServed(NeedModel need)
        {
            GameMB.StatsService.NeedSatisfied(need.Name);
            GameMB.ProductionService.NeedServed(need.Name);
        }

        private bool IsFree(NeedModel need) => freeNeedsCache.Contains(need);
        public bool HasRecipeFor(NeedModel need) => needsCache.ContainsKey(need);
        private bool HasGoodsToStart(NeedModel need) => needsCache[need].Any(GetStorage().IsAvailable);

        /// <summary>
        /// Starts at a random index and wraps around, so every good is tried once. With 3 goods and
        /// an offset of 2, the order is 2, 0, 1. It throws when none is available, which callers
        /// avoid by checking HasGoodsToStart first.
        /// </summary>
        private Good GetRandomGoodFor(NeedModel need)
        {
            var goods = needsCache[need];
            var offset = RNG.Int(0, goods.Count);
            for (int i = 0; i < goods.Count; i++)
            {
                var candiate = goods[(i + offset) % goods.Count];
                if (GetStorage().IsAvailable(candiate))
                    return candiate;
            }

            throw new Exception($"Can't find any good for {need}");
        }

        private Storage GetStorage() => GameMB.StorageService.GetStorage();

        public override void UpdateProduction() { }

        private void OnHearthSacrificeBlockChanged(bool isBlocked)
        {
            if (!isBlocked)
                return;
            DisableAllSacrificing();
        }

        private void DisableAllSacrificing()
        {
            foreach (var recipe in model.sacrificeRecipes)
            {
                if (IsSacrificeEffectEnabled(recipe))
                    SetSacrificeEffectLevel(recipe, 0);
            }
        }

        private void OnSacrificeStacksChanged()
        {
            // When max stacks shrink, levels above the new max are lowered to it, and lower levels
            // are left alone.
            foreach (var recipe in model.sacrificeRecipes)
            {
                if (GetEffectLevel(recipe) > GetMaxLevelFor(recipe))
                    SetSacrificeEffectLevel(recipe, GetMaxLevelFor(recipe));
            }
        }

        /// <summary>
        /// Moves the effect from its current level to the given level by applying or removing it
        /// once per step: 1 to 3 applies it twice, and 3 to 1 removes it twice. Enabling creates
        /// the state slot and prepays one unit. Level 0 frees the slot, so the recipe then counts
        /// as disabled.
        /// </summary>
        public void SetSacrificeEffectLevel(HearthSacrificeRecipe recipe, int level)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(level >= 0 && level <= GetMaxLevelFor(recipe));

            if (!IsSacrificeEffectEnabled(recipe))
            {
                state.activeSacrificeRecipes[GetEffectIndex(recipe)] = new HearthSacrificeEffectState();
                PayForSacrafice(new Good(recipe.goodPerMin.Name, 1)); // need to prepay one cycle to eventually provide the good. Avoid an issue with very low amounts
            }

            var levelDelta = level - GetEffectState(recipe).level;
            for (int i = 0; i < levelDelta; i++)
                recipe.effect.Apply(EffectContextType.Building, Id);
            for (int i = 0; i > levelDelta; i--)
                recipe.effect.Remove(EffectContextType.Building, Id);

            GetEffectState(recipe).level = level;

            if (level == 0)
                state.activeSacrificeRecipes[GetEffectIndex(recipe)] = null;

            UpdateSacraficeView();
        }

        private void UpdateSacraficeView() => view.UpdateSacrificeStatus(AnyGoodSacrificed());

        /// <summary>
        /// Disabled slots are null, so the pattern match skips them.
        /// </summary>
        private bool AnyGoodSacrificed() => state.activeSacrificeRecipes.Any(g => g is { level: > 0 });

        public int GetMaxLevelFor(HearthSacrificeRecipe recipe) => GameMB.EffectsService.GetMaxStacksFor(recipe);
        public bool IsAnySacrificeEffectEnabled() => model.sacrificeRecipes.Any(IsSacrificeEffectEnabled);

        public bool IsSacrificeEffectEnabled(HearthSacrificeRecipe recipe) =>
            state.activeSacrificeRecipes[GetEffectIndex(recipe)] != null;

        public bool CanEnableSacrificeEffect(HearthSacrificeRecipe recipe) => !IsSacrificeEffectEnabled(recipe) && HaveGoodsFor(recipe);

        public bool HaveGoodsFor(HearthSacrificeRecipe recipe) =>
            GameMB.StorageService.GetStorage().IsAvailable(recipe.goodPerMin.Name, 1);

        public int GetEffectLevel(HearthSacrificeRecipe recipe)
        {
            if (!IsSacrificeEffectEnabled(recipe))
                return 0;
            return GetEffectState(recipe).level;
        }

        /// <summary>
        /// Effect state is stored by position in model.sacrificeRecipes, so the state array must
        /// keep the model array's order and length.
        /// </summary>
        private int GetEffectIndex(HearthSacrificeRecipe recipe) => Array.IndexOf(model.sacrificeRecipes, recipe);

        private HearthSacrificeEffectState GetEffectState(HearthSacrificeRecipe recipe) =>
            state.activeSacrificeRecipes[GetEffectIndex(recipe)];

        private void UpdateSacrificeEffects()
        {
            for (int i = 0; i < state.activeSacrificeRecipes.Length; i++)
            {
                if (state.activeSacrificeRecipes[i] != null)
                    UpdateEffect(state.activeSacrificeRecipes[i], model.sacrificeRecipes[i]);
            }
        }

        /// <summary>
        /// Cost builds up as a fraction, and only whole units are paid. At 6 goods per minute,
        /// level 2 and rate 1, each second adds 0.2, so one unit is paid every fifth second. If
        /// storage can't cover the whole units owed, the effect is switched off and whatever stock
        /// remains is taken.
        /// </summary>
        private void UpdateEffect(HearthSacrificeEffectState effectState, HearthSacrificeRecipe recipe)
        {
            SaveSacrificeStats(effectState);
            effectState.unpaidCost += CalculateDeltaCost(effectState, recipe);
            if (effectState.unpaidCost < 1)
                return;
            var cost = new Good(recipe.goodPerMin.Name, (int)effectState.unpaidCost);
            if (!GameMB.StorageService.GetStorage().IsAvailable(cost))
            {
                SetSacrificeEffectLevel(recipe, 0);
                PayForSacrafice(new Good(recipe.goodPerMin.Name, GameMB.StorageService.GetAmount(recipe.goodPerMin.Name)));
                return;
            }
            effectState.unpaidCost -= cost.amount;
            PayForSacrafice(cost);
        }

        private void PayForSacrafice(Good good)
        {
            // Skips the removal and the event when the amount is zero, for example when storage
            // holds none of the good.
            if (good.amount == 0)
                return;
            GameMB.StorageService.GetStorage().Remove(good);
            GameMB.GameBlackboardService.OnGoodSacraficed.OnNext(good);
        }

        private void SaveSacrificeStats(HearthSacrificeEffectState effectState)
        {
            // Raw time counts each active recipe once per tick; multiplied time weights it by
            // level.
            GameMB.StateService.Stats.rawSacrificingTime += GetSlowDeltaTime();
            GameMB.StateService.Stats.multipliedSacrificingTime += GetSlowDeltaTime() * effectState.level;
        }

        private float CalculateDeltaCost(HearthSacrificeEffectState effectState, HearthSacrificeRecipe recipe)
        {
            return GetSlowDeltaTime() * recipe.CostPerSec * effectState.level * GetSacraficeRate();
        }

        private float GetSacraficeRate()
        {
            // The inverse of the effect rate, so a rate of 2 halves the cost per second.
            return 1 / GameMB.EffectsService.GetHearthSacraficeRate();
        }

        public bool IsMainHearth()
        {
            // The first hearth state in the state list is the main one, and the comparison is by
            // reference to this hearth's state.
            return GameMB.StateService.Buildings.hearths.First() == state;
        }

        private void OnSeasonChanged(Season season)
        {
            // Only the start of the drizzle season stops sacrifices, and only for a hearth created
            // with stopSacrificeAfterStorm.
            if (season != Season.Drizzle)
                return;
            if (state.stopSacrificeAfterStorm)
                DisableAllSacrificing();
        }
    }
}
