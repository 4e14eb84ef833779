/*
 * Runs a relic as a production building with an investigation lifecycle. Once placed, it applies
 * either static effects or the first of a series of timed effect tiers, schedules effect and
 * reward tier deadlines, and may open an order. Each slow update advances those tiers when game
 * time passes a deadline, adds work progress from villagers inside, and resolves the relic once
 * the chosen goods, the work time and any order are all done. Resolving removes non-permanent and
 * working effects and fills a locked rewards collection. If the model asks for it, the relic then
 * removes itself once those rewards are unloaded. All mutable data lives in the RelicState passed
 * to SetUp, which must run before any update, event or query touches state or model.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    /// <summary>
    /// Static configuration comes from model, and per-instance save data lives in state. The
    /// overridden properties below hand both to the base building classes.
    /// </summary>
    [RequireComponent(typeof(RelicView))]
    public class Relic : ProductionBuilding
    {
        /// <summary>
        /// Assigned in SetUp and mutated throughout. Everything that must survive a save lives here
        /// rather than in fields of this component.
        /// </summary>
        public RelicState state;
        public RelicModel model;
        public RelicView view;
        /// <summary>
        /// Chosen from the model by the biome's difficulty index. Its effectTimeToStartRatio scales
        /// the delay of every effect tier but not of reward tiers.
        /// </summary>
        public RelicDifficulty Difficulty { get; private set; }
        /// <summary>
        /// Set only by the race mode subscriptions. The bar is visible only when this is true and
        /// an investigation is in progress.
        /// </summary>
        public bool shouldShowTimerBar;

        /// <summary>
        /// Set when RemoveAsync starts, so slow updates during the removal delay don't start a
        /// second removal.
        /// </summary>
        private bool isRemovingItself;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override string Profession => model.profession.Name;
        /// <summary>
        /// Indexed by workplace slot. ClearWorkers treats entries above zero as villager ids and
        /// anything else as an empty slot.
        /// </summary>
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override ProductionBuildingState ProductionBuildingState => state;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;
        protected override bool ShouldShowEntrance => false;

        /// <summary>
        /// Both fresh placement and Restore pass through here. Model and state must be set before
        /// PrepareForEvents, because the race mode callbacks read state through UpdateProgressView.
        /// </summary>
        public void SetUp(RelicModel model, RelicState state)
        {
            this.model = model;
            this.state = state;
            SetUpDifficulty(model);
            PrepareForEvents();
        }

        private void SetUpDifficulty(RelicModel model)
        {
            Difficulty = model.GetDifficulty(GameMB.BiomeService.DifficultyIndex);
        }

        /// <summary>
        /// Splits the race mode stream into two filtered subscriptions: true shows the timer bar
        /// and false hides it. AddTo ties both subscriptions to this component's lifetime.
        /// </summary>
        private void PrepareForEvents()
        {
            GameMB.ModeService.RaceMode
                .Where(isOn => isOn)
                .Subscribe(ShowTimer)
                .AddTo(this);

            GameMB.ModeService.RaceMode
                .Where(isOn => !isOn)
                .Subscribe(HideTimer)
                .AddTo(this);
        }

        /// <summary>
        /// Loading path for a saved relic. It skips OnMakingCompleted, so spawn and initial
        /// effects, tier deadlines and the order are not applied or created a second time. It only
        /// restarts the looping sound and, mid-investigation, the working animation.
        /// </summary>
        public void Restore(RelicModel model, RelicState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            PlayBackgroundLoop();
            RestoreAnimation();
        }

        /// <summary>
        /// Both dynamic indices must still be -1, so the first tier change moves them to tier 0.
        /// The trailing OnSlowUpdate evaluates the fresh setup at once instead of waiting for the
        /// next slow tick.
        /// </summary>
        protected override void OnMakingCompleted()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.currentDynamicEffect < 0);
                Assert.IsTrue(state.currentDynamicReward < 0);
            }

            CheckForSpawnEffect();
            AddInitialActiveEffects();
            SetUpDynamicStates();
            SetUpOrderState();
            OnSlowUpdate();

            PlayBackgroundLoop();
        }

        protected override void Register() => GameMB.BuildingsService.Register(this);
        protected override void Unregister() => GameMB.BuildingsService.Unregister(this);

        /// <summary>
        /// The state is unregistered only if it was placed, since only placed relics register it.
        /// The remaining steps undo what is still active: effects, assigned scouts, carts and any
        /// unclaimed rewards.
        /// </summary>
        protected override void OnRemoved()
        {
            base.OnRemoved();
            if (state.placed)
                GameMB.StateService.Unregister(state);

            EnsureEffectsRemoved();
            ClearWorkers();
            ClearCarts();
            StoreLeftGoods();
        }

        /// <summary>
        /// Slots holding zero or less are empty. Each occupied slot's villager is told that its
        /// workplace is gone.
        /// </summary>
        private void ClearWorkers()
        {
            foreach (int e in state.workers)
            {
                if (e > 0)
                    this.GetVillagerRole<Rendania.Characters.Villagers.Scout>(e)
                        .ReactToRemovedWorkplace();
            }
        }

        /// <summary>
        /// Rewards stay null until Resolve creates them, so removing an unresolved relic stores
        /// nothing. Otherwise every good still held is moved into main storage.
        /// </summary>
        private void StoreLeftGoods()
        {
            if (state.rewards == null)
                return;

            foreach (var goodData in state.rewards.goods)
                GameMB.StorageService.Main.Store(new Good(goodData));
        }

        /// <summary>
        /// Active effects are removed only if Resolve hasn't already done so and they aren't
        /// permanent. Working effects are removed only while an investigation is running, because
        /// Resolve and Cancel both remove them when it ends.
        /// </summary>
        private void EnsureEffectsRemoved()
        {
            if (state.placed
                && !state.investigationFinished
                && !model.areEffectsPermanent)
            {
                RemoveActiveEffects();
            }
            if (state.investigationStarted
                && !state.investigationFinished)
            {
                RemoveWorkingEffects();
            }
        }

        /// <summary>
        /// For dynamic relics this drops the repeated last-tier stacks and then the current tier.
        /// Otherwise it removes the static activeEffects that AddInitialActiveEffects applied.
        /// </summary>
        private void RemoveActiveEffects()
        {
            RemoveTicksEffects();

            var effects = model.hasDynamicEffects
                ? GetCurrentDynamicEffects()
                : model.activeEffects;

            foreach (var effect in effects)
                effect.Remove(Model.Effects.EffectContextType.Building, Id);
        }

        /// <summary>
        /// Used just before advancing a tier. An index of -1 means no tier has been applied yet, so
        /// only tick stacks are removed.
        /// </summary>
        private void RemoveEffects()
        {
            RemoveTicksEffects();

            if (state.currentDynamicEffect < 0)
                return;

            var effects = model.effectsTiers[state.currentDynamicEffect].effect;
            foreach (var effect in effects)
                effect.Remove(Model.Effects.EffectContextType.Building, Id);
        }

        /// <summary>
        /// continuousTicks counts how many times the last tier was reapplied by the continuous
        /// loop. Without removeEffectsByStacks, a positive count removes the last tier's effects
        /// once. With it, they are removed once per tick: for example, three ticks give three
        /// removals. With zero ticks the loop body never runs.
        /// </summary>
        private void RemoveTicksEffects()
        {
            if (state.continuousTicks > 0
                && !model.removeEffectsByStacks)
            {
                var lastEffects = model.effectsTiers.Last().effect;
                foreach (var effect in lastEffects)
                    effect.Remove(Model.Effects.EffectContextType.Building, Id);
            }
            else
            {
                for (int i = 0; i < state.continuousTicks; i++)
                {
                    var effects = model.effectsTiers.Last().effect;
                    foreach (var effect in effects)
                        effect.Remove(Model.Effects.EffectContextType.Building, Id);
                }
            }
        }

        private void CheckForSpawnEffect()
        {
            if (model.spawnEffect == null)
                return;

            ApplySpawnEffectAfterGladeGeneration().Forget();
        }

        /// <summary>
        /// The frame delay is bound to the destroy token, so the wait is tied to this building's
        /// lifetime.
        /// </summary>
        private async UniTaskVoid ApplySpawnEffectAfterGladeGeneration()
        {
            // We can't guarantee that the glade will be generated by the 
            // time the building is calling OnMakingCompleted. So we wait two frames.
            await Tasks.DelayFrame(2, GetDestroyToken());
            model.spawnEffect.Apply(Model.Effects.EffectContextType.Building, Id);
        }

        /// <summary>
        /// Dynamic relics get their effects tier by tier through ChangeDynamicEffects instead.
        /// </summary>
        private void AddInitialActiveEffects()
        {
            if (model.hasDynamicEffects)
                return;

            foreach (var effect in model.activeEffects)
                effect.Apply(Model.Effects.EffectContextType.Building, Id);
        }

        /// <summary>
        /// Non-clickable relics ignore picks. Otherwise overridePanelButton decides whether the
        /// model's interaction type or the relic panel opens.
        /// </summary>
        protected override void OnPicked()
        {
            if (!model.isClickable)
                return;

            Interact(model.overridePanelButton
                ? model.interactionType
                : RelicInteractionType.RelicPanel
            );
        }

        /// <summary>
        /// The trader panel is opened for the trade visit whose source is this building's Id.
        /// </summary>
        private void Interact(RelicInteractionType type)
        {
            if (type == RelicInteractionType.TraderPanel)
                UI.Trade.TraderPanel.Instance.Show(GameMB.TradeService.FindVisitBySource(Id), true);
            else
                UI.Relics.RelicPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        /// <summary>
        /// Placement runs the same completion setup as OnMakingCompleted, after the view shows the
        /// placed state.
        /// </summary>
        protected override void OnPlaced()
        {
            view.ShowPlaced();
            OnMakingCompleted();
        }

        /// <summary>
        /// The first deadlines are counted from placement time. For example, placedTime 10, a first
        /// effect tier timeToStart of 120 and a ratio of 1.5 put the first effect change at 190. A
        /// first reward tier with timeToStart 120 would change at 130.
        /// </summary>
        private void SetUpDynamicStates()
        {
            if (model.hasDynamicEffects)
                state.nextDynamicEffectChange =
                    state.placedTime + model.effectsTiers.First().timeToStart * Difficulty.effectTimeToStartRatio;

            if (model.hasDynamicRewards)
                state.nextDynamicRewardChange =
                    state.placedTime + model.rewardsTiers.First().timeToStart;
        }

        /// <summary>
        /// The order is created at the current game time and marked started right away. It is then
        /// announced on the blackboard as an external order.
        /// </summary>
        private void SetUpOrderState()
        {
            if (!model.hasOrder)
                return;

            state.order = GameMB.OrdersService.CreateFullOrder(
                null,
                model.orderModel,
                GameMB.GameTime,
                MB.Settings.ordersConfig.analyticsTypeRelic
            );
            state.order.started = true;
            GameMB.GameBlackboardService.OnExternalOrderStarted.OnNext(state.order);
        }

        protected override void RegisterState() => GameMB.StateService.Register(state);

        /// <summary>
        /// Tiers are advanced before progress is checked, so a tier reached in this tick is the one
        /// Resolve uses. The removal check runs last, so removal can begin in the same tick the
        /// rewards empty.
        /// </summary>
        protected override void OnSlowUpdate()
        {
            base.OnSlowUpdate();

            UpdateDynamicEffects();
            UpdateDynamicRewards();
            UpdateProgress();
            UpdateProgressView();
            CheckForRemoval();
        }

        #region Dynamic

        /// <summary>
        /// At most one tier advances per slow update. ChangeDynamicEffects counts the next deadline
        /// from the current game time, so a late tick does not catch up on missed tiers.
        /// </summary>
        private void UpdateDynamicEffects()
        {
            if (!model.hasDynamicEffects)
                return;

            if (state.investigationFinished)
                return;

            if (IsLastDynamicEffectReached())
                return;

            if (!ShouldChangeDynamicEffects())
                return;

            ChangeDynamicEffects();
        }

        private void UpdateDynamicRewards()
        {
            if (!model.hasDynamicRewards)
                return;

            if (state.investigationFinished)
                return;

            if (IsLastDynamicRewardReached())
                return;

            if (!ShouldChangeDynamicRewards())
                return;

            ChangeDynamicRewards();
        }

        /// <summary>
        /// The old tier's effects are removed before the index moves and the new tier is applied.
        /// Animation, corsair event and sound are all taken from the tier just reached.
        /// </summary>
        private void ChangeDynamicEffects()
        {
            RemoveEffects();
            state.currentDynamicEffect++;
            AddEffects();
            ShowAnimation(GetCurrentDynamicAnimation());
            ShowCorsairAnimation();
            PlaySound(GetCurrentDynamicSound());

            // A continuous relic never rests on its last tier. The index steps back one, so the
            // next change reapplies the last tier and adds a tick. For example, with tiers 0, 1
            // and 2, reaching 2 sets the index back to 1 with one tick.
            if (IsLastDynamicEffectReached() && AreEffectsContinuous())
                LoopContinuousEffects();

            // After a continuous loop the index is no longer last, so a new deadline is set from
            // the last tier's timeToStart. This repeats until the investigation finishes.
            if (!IsLastDynamicEffectReached())
                state.nextDynamicEffectChange = GameMB.GameTime + GetNextDynamicEffectsInterval();
        }

        private void LoopContinuousEffects()
        {
            state.currentDynamicEffect--;
            state.continuousTicks++;
        }

        /// <summary>
        /// Only the index moves here. The tier's rewards are not granted until Resolve reads
        /// GetCurrentDynamicRewards.
        /// </summary>
        private void ChangeDynamicRewards()
        {
            state.currentDynamicReward++;

            if (!IsLastDynamicRewardReached())
                state.nextDynamicRewardChange = GameMB.GameTime + GetNextDynamicRewardsInterval();
        }

        private void AddEffects()
        {
            var effects = model.effectsTiers[state.currentDynamicEffect].effect;
            foreach (var effect in effects)
                effect.Apply(Model.Effects.EffectContextType.Building, Id);
        }

        private void UpdateProgress()
        {
            if (state.investigationFinished)
                return;

            UpdateMissingGoodsIcon();
            UpdateWorkingProgress();
            CheckForFinish();
        }

        private void ShowTimer()
        {
            shouldShowTimerBar = true;
            UpdateProgressView();
        }

        private void HideTimer()
        {
            shouldShowTimerBar = false;
            UpdateProgressView();
        }

        /// <summary>
        /// Work progress and time left are always passed to the view. Only the bar's visibility
        /// depends on race mode and an investigation in progress.
        /// </summary>
        private void UpdateProgressView()
        {
            view.ShowProgress(
                shouldShowTimerBar && IsInvestigationStarted() && !IsInvestigationFinished(),
                state.workProgress,
                GetExpectedWorkingTimeLeft()
            );
        }

        /// <summary>
        /// Relics without working time jump straight to full progress. Otherwise Clamp01 keeps the
        /// running total between 0 and 1.
        /// </summary>
        private void UpdateWorkingProgress()
        {
            if (!HasWorkingTime())
            {
                state.workProgress = 1;
                return;
            }

            state.workProgress = Mathf.Clamp01(state.workProgress + CalculateUpdateProgress());
        }

        /// <summary>
        /// Returns the fraction of the total work done in this slow tick. For example, a slow delta
        /// of 0.5 and a work time of 50 add 0.01. With nobody inside, nothing is added. In debug
        /// relic mode, or without working time, the work completes at once.
        /// </summary>
        private float CalculateUpdateProgress()
        {
            if (!HasWorkingTime() || DebugModes.Relics)
                return 1;

            if (state.villagersInside == 0)
                return 0;
            
            return GetSlowDeltaTime() / GetWorkTimeWith(state.villagersInside);
        }

        /// <summary>
        /// Each worker beyond the first subtracts workTimeReducedPerWorker, with a floor of 1. For
        /// example, a full time of 60, a reduction of 10 and three workers give 60 - 20 = 40.
        /// </summary>
        public float GetWorkTimeWith(int workers)
        {
            return Mathf.Max(1, GetFullWorkTime() - (workers - 1) * model.workTimeReducedPerWorker);
        }

        /// <summary>
        /// The decision's base working time is passed through the effects service, which returns
        /// the modified value for this relic.
        /// </summary>
        public float GetFullWorkTime() => GameMB.EffectsService.GetRelicWorkingTime(GetWorkingTime(), this);

        /// <summary>
        /// Resolution needs a started investigation, every chosen good delivered, full progress
        /// when the relic has working time, and a completed order when it has one.
        /// </summary>
        private void CheckForFinish()
        {
            if (!state.investigationStarted)
                return;

            if (!AllRelicGoodsDelivered())
                return;

            if (HasWorkingTime()
                && state.workProgress < 1)
                return;

            if (HasOrder() && !IsOrderCompleted())
                return;

            Resolve();
        }

        /// <summary>
        /// The finished flag is set first, and rewards are created empty before AddAllRewards fills
        /// them. Later calls to EnsureEffectsRemoved and UpdateProgress then see a resolved relic.
        /// </summary>
        private void Resolve()
        {
            state.investigationFinished = true;
            state.rewards = new LockedGoodsCollection();
            
            PlayResolvedSound();
            StopWorkingAnimation();
            RemoveNonPermanentActiveEffects();
            RemoveWorkingEffects();
            AddAllRewards();
            FireResolveEvents();
            FireInvestigationStoppedEvents();
            UpdateMissingGoodsIcon();
            
            Log.Info($"[REL] {this} - investigation finished", null);
        }

        private void RemoveNonPermanentActiveEffects()
        {
            if (model.areEffectsPermanent)
                return;

            RemoveActiveEffects();
        }

        /// <summary>
        /// Self-removal waits until the relic is resolved, the model asks for removal, and every
        /// reward has been unloaded. It also never starts while a removal is already running.
        /// </summary>
        private void CheckForRemoval()
        {
            if (IsRemoved.Value)
                return;

            if (isRemovingItself)
                return;

            if (!state.investigationFinished)
                return;

            if (!model.removeAfter)
                return;

            if (!AllRewardsUnloaded())
                return;

            RemoveAsync().Forget();
        }

        /// <summary>
        /// The flag is raised before the delay, so slow updates during the removal animation don't
        /// start another removal.
        /// </summary>
        private async UniTaskVoid RemoveAsync()
        {
            isRemovingItself = true;
            PlayRemovedSound();
            ShowAnimation(model.removeAfterAnim);
            await Tasks.DelaySec(model.removeAfterDelay, GetDestroyToken(), false);
            Remove(false);
        }
        
        /// <summary>
        /// Rewards are null before resolution, so an unresolved relic never counts as unloaded.
        /// </summary>
        public bool AllRewardsUnloaded()
        {
            return state.rewards != null
                && state.rewards.FullSum() == 0;
        }
        
        public bool AnyRewardsToDeliver()
        {
            return state.rewards != null
                   && state.rewards.Sum() > 0;
        }

        private bool ShouldChangeDynamicEffects()
        {
            return GameMB.GameTime >= state.nextDynamicEffectChange;
        }

        private bool ShouldChangeDynamicRewards()
        {
            return GameMB.GameTime >= state.nextDynamicRewardChange;
        }

        /// <summary>
        /// Indices start at -1. An empty tier array gives Length - 1 = -1, so such a relic counts
        /// as already at its last tier and never changes.
        /// </summary>
        public bool IsLastDynamicEffectReached()
        {
            return state.currentDynamicEffect == model.effectsTiers.Length - 1;
        }

        public bool IsLastDynamicRewardReached()
        {
            return state.currentDynamicReward == model.rewardsTiers.Length - 1;
        }

        /// <summary>
        /// Looks one tier ahead. Callers only ask while the last tier isn't reached, so the index
        /// stays in range.
        /// </summary>
        public float GetNextDynamicEffectsInterval()
        {
            return model.effectsTiers[state.currentDynamicEffect + 1].timeToStart
                   * Difficulty.effectTimeToStartRatio;
        }

        public float GetNextDynamicRewardsInterval()
        {
            return model.rewardsTiers[state.currentDynamicReward + 1].timeToStart;
        }

        public bool IsInvestigationStarted() => state.investigationStarted;
        public bool IsInvestigationFinished() => state.investigationFinished;
        public bool AreEffectsContinuous() => model.hasDynamicEffects && model.isContinuous;
        public bool HasOrder() => model.hasOrder;
        public bool CanCompleteOrder() => GameMB.OrdersService.CanComplete(state.order, model.orderModel);
        /// <summary>
        /// Reads state.order, which SetUpOrderState creates only when the model has an order.
        /// CheckForFinish checks HasOrder before calling this.
        /// </summary>
        public bool IsOrderCompleted() => state.order.completed;

        #endregion

        #region Investigation

        /// <summary>
        /// Delivered goods are limited to the chosen good of each required set. The order is
        /// completed and, for relics without workplaces, goods are taken from storage at once,
        /// before any effects or events.
        /// </summary>
        public void StartInvestigation()
        {
            if (DebugModes.Assertions)
                Assert.IsFalse(state.investigationStarted);

            state.investigationStarted = true;
            state.deliveredGoods = new LimitedGoodsCollection(GetChoosenGoods());

            CompleteOrder();
            DeliverInstantGoods();
            StartWorkingAnimation();
            ApplyWorkingEffects();
            UpdateWorkersIndicator();
            FireInvestigationStartedEvents();

            Log.Info($"[REL] {this} - investigation started", null);
        }

        private void CompleteOrder()
        {
            if (!model.hasOrder)
                return;
            
            GameMB.OrdersService.CompleteExternalOrder(state.order, model.orderModel);
        }

        /// <summary>
        /// Without workplaces no villager can bring goods, so the chosen goods are taken from main
        /// storage and force-added as delivered. In debug relic mode this is skipped, because
        /// AllRelicGoodsDelivered already reports true.
        /// </summary>
        private void DeliverInstantGoods()
        {
            if (HasAnyWorkplace())
                return;

            if (!IsRequiringGoods() || DebugModes.Relics)
                return;

            foreach (var good in GetChoosenGoods())
            {
                GameMB.StorageService.Main.Remove(good.ToGood());
                state.deliveredGoods.ForceAdd(good.Name, good.amount);
            }
        }

        private void ApplyWorkingEffects()
        {
            foreach (var effect in GetWorkingEffects())
                effect.Apply(Model.Effects.EffectContextType.Building, Id);
        }

        private void RemoveWorkingEffects()
        {
            foreach (var effect in GetWorkingEffects())
                effect.Remove(Model.Effects.EffectContextType.Building, Id);
        }

        /// <summary>
        /// Builds one good per required set, using the current decision's picks.
        /// </summary>
        private List<GoodRef> GetChoosenGoods()
        {
            var result = new List<GoodRef>();

            foreach (var set in GetRequriedGoods())
                result.Add(GetCurrentDecisionPickedGoodFor(set));

            return result;
        }

        /// <summary>
        /// A decision index of -1, meaning none is picked yet, is treated as decision 0.
        /// </summary>
        public int GetSafeDecisionIndex()
        {
            return Mathf.Max(0, state.decisionIndex);
        }

        public GoodRef GetCurrentDecisionPickedGoodFor(GoodsSet set)
        {
            return GetPickedGoodFor(set, GetSafeDecisionIndex());
        }
        
        /// <summary>
        /// pickedGoods[decision][set] holds an index into that set's goods. For example,
        /// pickedGoods[1][0] = 2 selects the third good of the first set under decision 1. The
        /// set's position is found by reference in the current decision's required sets.
        /// </summary>
        public GoodRef GetPickedGoodFor(GoodsSet set, int decisionIndex)
        {
            var setIndex = Array.IndexOf(GetRequriedGoods(), set);
            var goodIndex = state.pickedGoods[decisionIndex][setIndex];
            return set.goods[goodIndex];
        }

        protected override void UpdateWorkersIndicator()
        {
            view.ShowWorkers(ShouldShowNoWorkersIndicator());
            view.ShowNoAction(ShouldShowNoActionIndicator());
        }

        /// <summary>
        /// The missing-workers marker shows only for a started investigation that has workplaces
        /// but no assigned workers.
        /// </summary>
        private bool ShouldShowNoWorkersIndicator()
        {
            return state.investigationStarted
                   && Workplaces.Length > 0
                   && CountWorkers() == 0;
        }

        /// <summary>
        /// The no-action marker invites the player to open the relic panel before anything has
        /// started.
        /// </summary>
        private bool ShouldShowNoActionIndicator()
        {
            return !state.investigationStarted
                   && model.interactionType == RelicInteractionType.RelicPanel;
        }

        public bool CanStartWorking()
        {
            return HasWorkingTime()
                   && !IsInvestigationFinished()
                   && IsInvestigationStarted()
                   && AllRelicGoodsDelivered();
        }

        /// <summary>
        /// Debug relic mode, or a decision needing no goods, counts as fully delivered. Otherwise
        /// each chosen good must already be in the delivered collection.
        /// </summary>
        public bool AllRelicGoodsDelivered()
        {
            if (DebugModes.Relics)
                return true;

            if (!IsRequiringGoods())
                return true;

            foreach (var set in GetRequriedGoods())
            {
                // We need the raw type without the warehouse amount so better to new it
                var good = GetCurrentDecisionPickedGoodFor(set).ToGood();
                if (!state.deliveredGoods.Contains(good))
                    return false;
            }

            return true;
        }

        #endregion

        #region Result

        /// <summary>
        /// The extra-rewards chance from the effects service decides the RollIterations count. A
        /// goods reward is added to the locked rewards that many times. Every other reward, and
        /// goods rewards once the building is removed, are applied directly with this building as
        /// context.
        /// </summary>
        private void AddAllRewards()
        {
            var extraRewards = RNG.RollIterations(1, GameMB.EffectsService.GetRelicExtraRewardsChance(this));

            foreach (var reward in GetFinalRewards())
            {
                if (!IsRemoved.Value
                    && reward is Model.Effects.GoodsEffectModel goodsReward)
                {
                    for (int i = 0; i < extraRewards; i++)
                        state.rewards.Add(goodsReward.GetScaledGood());
                    continue;
                }

                reward.Apply(Model.Effects.EffectContextType.Building, Id);
            }
        }

        /// <summary>
        /// Dynamic reward tiers take priority over per-decision reward sets. A relic with neither
        /// grants nothing. The decision path needs decisionIndex to be 0 or more.
        /// </summary>
        private IEnumerable<EffectModel> GetFinalRewards()
        {
            if (model.hasDynamicRewards)
                return GetCurrentDynamicRewards();

            if (model.decisionsRewards.Length > 0)
                return state.rewardsSets[state.decisionIndex].Select(e => MB.Settings.GetEffect(e));

            return new EffectModel[0];
        }

        /// <summary>
        /// Reward names rolled into the state are turned back into effect models through the
        /// settings lookup.
        /// </summary>
        public EffectModel[] GetCurrentDynamicRewards()
        {
            return state.rewardsTiers[state.currentDynamicReward]
                .Select(r => MB.Settings.GetEffect(r))
                .ToArray();
        }

        /// <summary>
        /// Returns an empty array before the first tier, so RemoveActiveEffects has nothing to
        /// remove.
        /// </summary>
        public EffectModel[] GetCurrentDynamicEffects()
        {
            if (state.currentDynamicEffect < 0)
                return new EffectModel[0];

            var currentStep = model.effectsTiers[state.currentDynamicEffect];
            return currentStep.effect;
        }

        /// <summary>
        /// Unlike GetCurrentDynamicEffects, this has no -1 guard. ChangeDynamicEffects calls it
        /// only after raising the index.
        /// </summary>
        public string GetCurrentDynamicAnimation()
        {
            var currentStep = model.effectsTiers[state.currentDynamicEffect];
            return currentStep.animation;
        }

        public string GetCurrentDynamicCorsairAnimation()
        {
            var currentStep = model.effectsTiers[state.currentDynamicEffect];
            return currentStep.corsairAnimationKey;
        }
        
        public Model.Sound.SoundRef GetCurrentDynamicSound()
        {
            var currentStep = model.effectsTiers[state.currentDynamicEffect];
            return currentStep.effectSound;
        }

        public bool AnySetPicked()
        {
            return state.decisionIndex >= 0;
        }

        private void FireResolveEvents()
        {
            GameMB.GameBlackboardService.OnRelicResolved.OnNext(this);
        }

        private void FireInvestigationStartedEvents()
        {
            GameMB.GameBlackboardService.OnRelicInvestigationStarted.OnNext(this);
        }

        private void FireInvestigationStoppedEvents()
        {
            GameMB.GameBlackboardService.OnRelicInvestigationStopped.OnNext(this);
        }

        #endregion

        #region Cancelling

        /// <summary>
        /// Only investigations with working time can be cancelled, and only while running.
        /// </summary>
        public bool CanCancel()
        {
            return state.investigationStarted
                   && !state.investigationFinished
                   && HasWorkingTime();
        }

        /// <summary>
        /// Resets progress, gives the delivered goods back to storage, stops scouts mid-action and
        /// drops the working effects. A new StartInvestigation can then begin from scratch.
        /// </summary>
        public void Cancel()
        {
            StopWorkingAnimation();

            BreakInvestigation();
            ReturnGoods();
            StopWorkers();
            UpdateWorkersIndicator();
            RemoveWorkingEffects();
            
            Log.Info($"[REL] {this} - investigation canceled", null);
        }

        private void BreakInvestigation()
        {
            state.workProgress = 0;
            state.investigationStarted = false;
            FireInvestigationStoppedEvents();
        }

        private void ReturnGoods()
        {
            foreach (var goodData in state.deliveredGoods.goods)
                GameMB.StorageService.GetStorage().Store(new Good(goodData));
            state.deliveredGoods.Clear();
        }

        /// <summary>
        /// Each assigned villager that is still alive is told to stop its current action.
        /// </summary>
        private void StopWorkers()
        {
            foreach (int villager in state.workers)
            {
                if (GameMB.VillagersService.IsAlive(villager))
                    this.GetVillagerRole<Rendania.Characters.Villagers.Scout>(villager)
                        .StopCurrentAction();
            }
        }

        #endregion

        #region Animations

        private void ShowAnimation(string trigger) => view.ShowAnimation(trigger);

        /// <summary>
        /// Fires a corsair event only when the current tier names one.
        /// </summary>
        private void ShowCorsairAnimation()
        {
            if (GetCurrentDynamicCorsairAnimation().IsNotNone())
                MB.CorsairService.SetEvent(GetCurrentDynamicCorsairAnimation());
        }

        /// <summary>
        /// The loop keeps playing until ShouldStopStaticLoop reports the building destroyed or
        /// removed. GetNext picks which clip to use.
        /// </summary>
        private void PlayBackgroundLoop()
        {
            if (model.staticLoop == null)
                return;

            MB.SoundsManager.Play3DLoopedSoundEffect(
                model.staticLoop.GetNext(),
                Center,
                ShouldStopStaticLoop
            );
        }

        /// <summary>
        /// A restored relic with an investigation in progress must show the working animation
        /// again.
        /// </summary>
        private void RestoreAnimation()
        {
            if (IsInvestigationStarted()
                && !IsInvestigationFinished())
                StartWorkingAnimation();
        }

        private bool ShouldStopStaticLoop() => Destroyed || IsRemoved.Value;

        #endregion

        #region Sounds

        private void PlayResolvedSound() => PlaySound(model.resolvedSound);
        private void PlayRemovedSound() => PlaySound(model.removedSound);
        /// <summary>
        /// A null sound reference passes null on to the sounds manager instead of throwing here.
        /// </summary>
        private void PlaySound(Model.Sound.SoundRef sound) => MB.SoundsManager.Play3DSoundEffect(sound?.GetNext(), Position);

        #endregion

        #region Events

        public void DeliverRelicGood(Good good)
        {
            state.deliveredGoods.Add(good);
        }

        private void UpdateMissingGoodsIcon() => view.ShowMissingGoods(ShouldShowMissingGoodsIcon());

        /// <summary>
        /// Shown only while an investigation is running. It is true as soon as any chosen good is
        /// reported missing.
        /// </summary>
        private bool ShouldShowMissingGoodsIcon()
        {
            if (!state.investigationStarted || state.investigationFinished)
                return false;

            foreach (var set in GetRequriedGoods())
            {
                var choosenGood = GetCurrentDecisionPickedGoodFor(set);
                if (IsGoodMissing(choosenGood.ToGood()))
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Progress is driven by OnSlowUpdate, so this building never reports idle and the base
        /// production update does nothing.
        /// </summary>
        protected override bool IsBuildingIdle() => false;
        public override void UpdateProduction() { }
        
        public bool HasAnyWorkplace() => model.workplaces.Length > 0;

        #region Work

        private void StartWorkingAnimation()
        {
            view.SetAnimation(GetWorkingAnim(), true);
        }

        private void StopWorkingAnimation()
        {
            view.SetAnimation(GetWorkingAnim(), false);
        }

        /// <summary>
        /// This and the following queries read the model per difficulty and per decision index. The
        /// raw index may still be -1 when no decision is picked.
        /// </summary>
        public bool HasWorkingTime()
        {
            return model.HasWorkingTime(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public float GetWorkingTime()
        {
            return model.GetWorkingTime(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public bool IsRequiringGoods()
        {
            return model.IsRequiringGoods(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public GoodsSet[] GetRequriedGoods()
        {
            return model.GetRequriedGoods(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public bool HasWorkingEffects()
        {
            return model.HasWorkingEffects(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public EffectModel[] GetWorkingEffects()
        {
            return model.GetWorkingEffects(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public MapObjects.AnimHookType GetWorkersAnimType()
        {
            return model.GetWorkersAnimType(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public string GetWorkersAnimFlag()
        {
            return model.GetWorkersAnimFlag(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }

        public string GetWorkingAnim()
        {
            return model.GetWorkingAnim(GameMB.BiomeService.DifficultyIndex, state.decisionIndex);
        }
        
        #endregion

        public RelicDecision GetCurrentDecision()
        {
            return GetDecision(state.decisionIndex);
        }

        public RelicDecision GetDecision(int decisionIndex)
        {
            return model.GetDecisionFor(GameMB.BiomeService.DifficultyIndex, decisionIndex);
        }

        /// <summary>
        /// A null decision tag leaves the label followed by a single trailing space.
        /// </summary>
        public string GetDecisionLabel(int decisionIndex)
        {
            var data = GetDecision(decisionIndex);

            return $"{data.label} {data.decisionTag?.GetTextIcon()}";
        }

        /// <summary>
        /// For example, a work time of 40 with progress 0.25 leaves 30. With no workers, the
        /// unreduced full time is used.
        /// </summary>
        public float GetExpectedWorkingTimeLeft()
        {
            return (CountWorkers() > 0
                       ? GetWorkTimeWith(CountWorkers())
                       : GetFullWorkTime())
                   * (1 - state.workProgress);
        }

        public override bool CanSleep() => false;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(view, out view);
        }
    }
}
