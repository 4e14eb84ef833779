/*
 * Manages the run's orders. On load it creates one order per biome slot, or debug orders instead,
 * unless StateService already holds a list, and it marks a random subset as timed. Each frame it
 * starts orders whose unlock condition is met and counts down the timers of started, failable
 * ones. Pickable slots begin as empty orders that receive a model only when OrderPicked applies a
 * chosen pick. Other slots get a generated full order at once. Starting, picking, completing,
 * failing and tracking changes are announced through subjects, and most of these steps also send
 * analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Orders;
using Rendania.Services.Orders;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
  public class OrdersService : GameService, IOrdersService
  {
    /// <summary>
    /// Each subject backs one of the public observables below and is fed only by methods of this
    /// class.
    /// </summary>
    readonly Subject<OrderState> orderStartedSubject = new();
    readonly Subject<OrderState> orderPickedSubject = new();
    readonly Subject<OrderState> orderCompletedSubject = new();
    readonly Subject<OrderState> orderTrackingSubject = new();
    readonly Subject<OrderState> orderFailedSubject = new();
    readonly OrdersMonitor monitor = new();
    readonly OrdersGenerator generator = new();

    public OrdersConfig Config => Serviceable.Settings.ordersConfig;

    public IObservable<OrderState> OnOrderStarted => orderStartedSubject;
    public IObservable<OrderState> OnOrderPicked => orderPickedSubject;
    public IObservable<OrderState> OnOrderCompleted => orderCompletedSubject;
    public IObservable<OrderState> OnOrderTrackingChanged => orderTrackingSubject;
    public IObservable<OrderState> OnOrderFailed => orderFailedSubject;

    /// <summary>
    /// This is the list held by StateService, not a copy owned here. SetUpOrders keeps a non-null
    /// list as it is and builds a new one only when this is null.
    /// </summary>
    public List<OrderState> Orders => Serviceable.StateService.Orders.currentOrders;

    protected override IService[] GetDependencies() => new IService[] {
      Serviceable.StateService,
      Serviceable.ReputationService,
      Serviceable.StorageService,
      Serviceable.GameContentService,
      Serviceable.BiomeService,
    };

    /// <summary>
    /// Orders must exist before the update subscription starts, because Update iterates Orders
    /// without a null check.
    /// </summary>
    protected override UniTask OnLoading() {
      SetUpOrders();
      SetUpMonitor();
      SetUpUpdate();
      PrepareForEvents();

      return base.OnLoading();
    }

    /// <summary>
    /// All subscriptions are collected in destroyDisposables together with the update stream.
    /// </summary>
    void PrepareForEvents() {
      Serviceable.ReputationService.OnGameResult
                 .Subscribe(_ => OnGameResult())
                 .AddTo(destroyDisposables);

      Serviceable.GameBlackboardService.OnExternalOrderStarted
                 .Subscribe(SendExternalOrderStartedAnalytics)
                 .AddTo(destroyDisposables);

      Serviceable.GameBlackboardService.OnExternalOrderCompleted
                 .Subscribe(SendExternalOrderCompletedAnalytics)
                 .AddTo(destroyDisposables);
    }

    /// <summary>
    /// Update is driven by RXService's per-frame stream and runs on every frame after loading.
    /// </summary>
    void SetUpUpdate() {
      Serviceable.RXService.EveryUpdate()
                 .Subscribe(_ => Update())
                 .AddTo(destroyDisposables);
    }

    void SetUpOrders() {
      if (Orders != null)
        return;

      CreateEmptyOrders();
    }

    /// <summary>
    /// Configured debug orders replace slot-based generation entirely, so no timed orders are drawn
    /// in that case.
    /// </summary>
    void CreateEmptyOrders() {
      if (ShouldCreateDebugOrders()) {
        CreateDebugOrders();
        return;
      }

      CreateOrders();
      DrawTimedOrders();
    }

    void CreateOrders() {
      Serviceable.StateService.Orders.currentOrders = new();
      foreach (OrderSlotModel slot in Serviceable.BiomeService.Orders.ordersSlots) {
        CreateOrderFor(slot);
      }
    }

    /// <summary>
    /// Chooses randomly from available orders the ones that are
    /// going to be marked as timed. 
    /// </summary>
    void DrawTimedOrders() {
      // Take stops at the end of the sequence. An amount above Orders.Count marks every order, and
      // zero marks none.
      foreach (OrderState order in Orders.ShuffleToNew().Take(GetTimedOrdersAmount())) {
        order.shouldBeFailable = true;
      }
    }

    /// <summary>
    /// A random entry of the biome's timedOrders is passed to EffectsService, and its result is the
    /// number of orders to mark.
    /// </summary>
    static int GetTimedOrdersAmount() =>
      Serviceable.EffectsService.GetTimedOrdersAmount(Serviceable.BiomeService.Orders.timedOrders.Random());

    /// <summary>
    /// Pickable tiers get a placeholder with difficulty but no model. The player chooses a model
    /// later through GetPicksFor and OrderPicked.
    /// </summary>
    void CreateOrderFor(OrderSlotModel slot) {
      if (slot.tier.pickable)
        Orders.Add(CreateEmptyOrder(slot));
      else
        CreateRandomFullOrderFor(slot);
    }

    void CreateRandomFullOrderFor(OrderSlotModel slot) {
      // A null result from the generator is reported only when DebugModes.Assertions is on.
      OrderModel order = generator.CreateRandomOrderFor(slot.tier);
      if (DebugModes.Assertions)
        Assert.IsNotNull(order, $"Can't generate picks for tier {slot.tier.Name}. Not even a single order is unlocked, active and unique!");

      Orders.Add(CreateFullOrder(
        slot.tier.Name,
        order,
        slot.activeFrom,
        Config.analyticsTypeDefault
      ));
    }

    /// <summary>
    /// Builds an already picked order from a model and one of its logic sets. For example, a model
    /// whose set 0 has two logics yields two ObjectiveStates, one per logic type. The timer starts
    /// at the model's timeToFail.
    /// </summary>
    public OrderState CreateFullOrder(
      string tier, OrderModel model, float activeFrom, string analyticsType, int set = 0) {
      return new OrderState {
        setIndex = set,
        startTime = activeFrom,
        tierModel = tier,
        model = model.Name,
        picked = true,
        id = Serviceable.TwitchService.GetUniqueTwitchId(),
        anyObjectiveTimed = model.GetLogics(set).Any(o => o.Timed),
        objectives = CreateObjectives(model, set),
        tracked = Serviceable.ClientPrefsService.AutoTrackOrders.Value,
        timeLeft = model.timeToFail,
        seed = RNG.Int()
      };
    }

    /// <summary>
    /// Leaves model, objectives and picked unset. ShouldUnlock therefore falls through to the
    /// startTime check for such orders.
    /// </summary>
    OrderState CreateEmptyOrder(OrderSlotModel slot) => new() {
      startTime = slot.activeFrom,
      tierModel = slot.tier.Name,
      difficulty = slot.difficulties,
      id = Serviceable.TwitchService.GetUniqueTwitchId(),
      seed = RNG.Int()
    };

    /// <summary>
    /// One ObjectiveState is created per logic, in the same order, so objective i pairs with logic
    /// i in CanComplete.
    /// </summary>
    ObjectiveState[] CreateObjectives(OrderModel model, int setIndex) {
      return Array.ConvertAll(
        model.GetLogics(setIndex),
        logic => new ObjectiveState { type = logic.Type }
      );
    }

    void SetUpMonitor() => monitor.Init(destroyDisposables);

    /// <summary>
    /// While EffectsService blocks orders, nothing unlocks and no timer runs down.
    /// </summary>
    void Update() {
      if (AreOrdersBlocked())
        return;

      UpdateLockedOrders();
      UpdateFailingOrders();
    }

    void UpdateLockedOrders() {
      // ShouldUnlock skips started orders, so this loop fires OnOrderStarted at most once per
      // order.
      foreach (OrderState order in Orders) {
        if (ShouldUnlock(order))
          StartOrder(order);
      }
    }

    void UpdateFailingOrders() {
      foreach (OrderState order in Orders) {
        // Unpicked orders carry no model name, so they are skipped before any model lookup.
        if (!order.picked)
          continue;

        UpdateFailingOrder(order, GetOrderModel(order));
      }
    }

    void UpdateFailingOrder(OrderState state, OrderModel model) {
      if (!model.canBeFailed)
        return;

      if (state.completed)
        return;

      if (!state.started)
        return;

      // The timer runs only for started, uncompleted orders whose model can be failed, and it is
      // clamped at zero. For example, timeLeft 0.3 with DeltaTime 0.5 becomes 0, and the order
      // fails this frame.
      state.timeLeft = Mathf.Max(0, state.timeLeft - Serviceable.GameTimeService.DeltaTime);
      if (state.timeLeft > 0)
        return;

      FailOrder(state);
    }

    void FailOrder(OrderState state) {
      // With auto-complete on, an order whose objectives are all met when time runs out is
      // completed with rewards instead of failed.
      if (IsAutoCompleteEnabled() && CanComplete(state, GetOrderModel(state))) {
        CompleteOrder(state, GetOrderModel(state));
        return;
      }

      // A failed order is also flagged completed, so it stops ticking. It counts in
      // CountCompletedOrders but not in CountSuccessfullyCompletedOrders.
      state.isFailed = true;
      state.completed = true;
      SendFailedAnalytics(state);

      Serviceable.SoundsManager.PlaySoundEffect(Serviceable.Sounds.OrderFailed);
      orderFailedSubject.OnNext(state);
    }

    bool ShouldUnlock(OrderState order) {
      if (order.started)
        return false;

      // If the model has unlockAfter, the order waits for an order of that model to be completed
      // and ignores startTime. Otherwise it starts once game time reaches startTime.
      if (order.model.IsNotNone() && GetOrderModel(order).unlockAfter != null)
        return IsCompleted(GetOrderModel(order).unlockAfter);

      return Serviceable.GameTime >= order.startTime;
    }

    /// <summary>
    /// Matches by model name. Any completed order of that model counts, including a failed one,
    /// because failing also sets completed.
    /// </summary>
    bool IsCompleted(OrderModel order) => Orders.Any(o => o.completed && o.model == order.Name);

    void StartOrder(OrderState order) {
      order.started = true;
      orderStartedSubject.OnNext(order);
    }

    /// <summary>
    /// The assertion must come before SetAsCompleted, since CanComplete returns false once
    /// completed is set.
    /// </summary>
    public void CompleteOrder(OrderState state, OrderModel model) {
      if (DebugModes.Assertions)
        Assert.IsTrue(CanComplete(state, model));

      CompleteObjectives(state, model);
      AddRewards(state);
      SetAsCompleted(state);

      SendCompletedAnalytics(state);

      orderCompletedSubject.OnNext(state);
    }

    /// <summary>
    /// Unlike CompleteOrder, this grants no rewards and sends no completed analytics here. The
    /// blackboard event triggers the external-completed analytics subscribed in PrepareForEvents.
    /// </summary>
    public void CompleteExternalOrder(OrderState state, OrderModel model) {
      if (DebugModes.Assertions)
        Assert.IsTrue(CanComplete(state, model));

      CompleteObjectives(state, model);
      SetAsCompleted(state);

      Serviceable.GameBlackboardService.OnExternalOrderCompleted.OnNext(state);
    }

    /// <summary>
    /// Sets only isFailed, so the order stays uncompleted and is not counted by
    /// CountCompletedOrders.
    /// </summary>
    public void CancelExternalOrder(OrderState state) {
      state.isFailed = true;
      Serviceable.GameBlackboardService.OnExternalOrderCanceled.OnNext(state);
    }

    void CompleteObjectives(OrderState state, OrderModel model) {
      // In orders debug mode the objective logic is not run, which matches CanComplete always
      // answering true in that mode.
      if (DebugModes.Orders)
        return;

      foreach (OrderLogic objective in model.GetLogics(state)) {
        objective.Complete();
      }
    }

    void AddRewards(OrderState order) {
      foreach (EffectModel reward in GetOrderModel(order).GetRewards(order)) {
        reward.Apply();
      }

      // The reputation reward is applied after the per-order rewards from GetRewards.
      GetOrderModel(order).reputationReward.Apply();
    }

    void SetAsCompleted(OrderState order) {
      order.completed = true;
      order.completedTime = Serviceable.GameTime;
    }

    public bool CanComplete(OrderState state, OrderModel model) {
      // Every logic of the order's set must be satisfied. An order with no logics passes.
      for (int i = 0; i < model.GetLogics(state).Length; i++) {
        if (!CanComplete(state, model, i))
          return false;
      }

      return true;
    }

    public bool CanComplete(OrderState state, OrderModel model, int index) {
      if (DebugModes.Orders)
        return true;

      // Reads logic index and objectives[index], which CreateObjectives built in the same order.
      return
        state.started &&
        state.picked &&
        !state.completed &&
        model.GetLogics(state)[index].IsCompleted(state.objectives[index]);
    }

    OrderModel GetOrderModel(OrderState order) => GetOrderModel(order.model);
    OrderModel GetOrderModel(string model) => Serviceable.Settings.GetOrder(model);

    /// <summary>
    /// Loaded guards against reading Orders before SetUpOrders has created the list.
    /// </summary>
    public bool WasAnyOrderStarted() => Loaded && Orders.Any(o => o.started);
    public bool IsAnyOrderUnseen() => Orders.Any(o => o.started && !o.seen);

    public bool IsAnyOrderReadyToComplete() => Orders.Any(o => WasPicked(o) && CanComplete(o, GetOrderModel(o)));

    public bool IsAnyTimedOrderReadyToComplete() => Orders.Any(o => WasPicked(o) && CanBeFailed(o) && CanComplete(o, GetOrderModel(o)));

    bool CanBeFailed(OrderState state) => !state.completed && GetOrderModel(state).canBeFailed;

    public int CountCompletedOrders() => Orders.Count(o => o.completed);
    public int CountSuccessfullyCompletedOrders() => Orders.Count(o => o.completed && !o.isFailed);

    public void SwitchOrderTracking(OrderState state, bool shouldTrack) {
      state.tracked = shouldTrack;
      orderTrackingSubject.OnNext(state);
    }

    public bool WasPicked(OrderState order) => order.picked;

    /// <summary>
    /// Picks are generated once and cached on the order, so repeated calls return the same options.
    /// </summary>
    public List<OrderPickState> GetPicksFor(OrderState order) => order.picks ?? (order.picks = CreatePicksFor(order));

    /// <summary>
    /// Turns a placeholder into a full order from the chosen pick while keeping its id, seed and
    /// start time. Call GetPicksFor first, because SendPickedAnalytics reads order.picks.
    /// </summary>
    public void OrderPicked(OrderState order, OrderPickState pick) {
      OrderModel orderModel = GetOrderModel(pick.model);
      order.setIndex = pick.setIndex;
      order.picked = true;
      order.model = orderModel.Name;
      order.objectives = CreateObjectives(orderModel, pick.setIndex);
      order.anyObjectiveTimed = orderModel.GetLogics(order).Any(o => o.Timed);
      order.tracked = Serviceable.ClientPrefsService.AutoTrackOrders.Value;
      order.timeLeft = orderModel.timeToFail;
      SendPickedAnalytics(order);

      orderPickedSubject.OnNext(order);
    }

    void SendPickedAnalytics(OrderState order) {
      Serviceable.GameAnalyticsService.Orders.SendOrderPick(
        order.picks.Select(o => o.model).ToList(),
        order.model
      );
    }

    void SendExternalOrderStartedAnalytics(OrderState order) =>
      Serviceable.GameAnalyticsService.Orders.SendExternalOrderStarted(order);

    void SendExternalOrderCompletedAnalytics(OrderState order) =>
      Serviceable.GameAnalyticsService.Orders.SendExternalOrderCompleted(order);

    List<OrderPickState> CreatePicksFor(OrderState order) => generator.CreatePicksFor(order);

    /// <summary>
    /// Returns order that has picks but not yet chosen.
    /// In other words, order that has options to pick but hasn't been chosen yet.
    /// </summary>
    public OrderState GetCurrentlyPickedOrder() => Orders.Find(o => o.picks != null && !o.picked);

    public bool AreOrdersBlocked() => Serviceable.EffectsService.AreOrdersBlocked();

    bool IsAutoCompleteEnabled() => Serviceable.ClientPrefsService.AutoCompleteTimedOrders.Value;

    /// <summary>
    /// With null debugOrders, the ?. comparison is null &gt; 0, which is false.
    /// </summary>
    bool ShouldCreateDebugOrders() => Serviceable.IsDebugMode && Serviceable.Build.debugOrders?.Length > 0;

    void CreateDebugOrders() {
      // Each debug order takes its model's first tier, starts at game time 10, and uses the set
      // chosen by GetSetFromDebugDifficulty.
      Serviceable.StateService.Orders.currentOrders = Serviceable.Build.debugOrders.Select(o => CreateFullOrder(
        o.tiers.First().Name,
        o,
        10,
        Config.analyticsTypeDefault,
        GetSetFromDebugDifficulty(o)
      )).ToList();
    }

    /// <summary>
    /// Returns the first set whose difficulty shares any flag with the build's debug difficulty.
    /// For example, sets with flags 1 and 2 and a debug value of 6 give index 1. With no match it
    /// falls back to set 0.
    /// </summary>
    int GetSetFromDebugDifficulty(OrderModel o) {
      for (int i = 0; i < o.logicsSets.Length; i++) {
        if (HasFlag(o.logicsSets[i].difficulty, Serviceable.Build.debugOrdersDifficulty))
          return i;
      }

      return 0;
    }

    bool HasFlag(OrderDifficulty state, OrderDifficulty flag) => (state & flag) != 0;

    void OnGameResult() {
      SendNotCompletedAnalytics();
    }

    /// <summary>
    /// At game end, each order that was picked but not completed is reported.
    /// </summary>
    void SendNotCompletedAnalytics() {
      foreach (OrderState order in Orders) {
        if (order.picked && !order.completed)
          Serviceable.GameAnalyticsService.Orders.SendOrderNotCompleted(order.model, GetOrderModel(order).canBeFailed);
      }
    }

    void SendCompletedAnalytics(OrderState order) {
      Serviceable.GameAnalyticsService.Orders.SendOrderCompleted(order.model, GetOrderModel(order).canBeFailed);
    }

    void SendFailedAnalytics(OrderState order) {
      Serviceable.GameAnalyticsService.Orders.SendOrderFailed(order.model);
    }

    /// <summary>
    /// Marks each option of the pending pick whose model can be failed. List.Find returns null when
    /// no order is pending, so one must exist.
    /// </summary>
    public void RemoveEtherealOptions() {
      foreach (OrderPickState opt in GetCurrentlyPickedOrder().picks) {
        if (GetOrderModel(opt.model).canBeFailed)
          opt.failed = true;
      }
    }

    /// <summary>
    /// Without an active poll every option can be picked. Otherwise the poll service decides for
    /// the pending order.
    /// </summary>
    public bool CanPickOption(int index) {
      if (!Serviceable.TwitchPollService.IsPollSystemActive())
        return true;

      return Serviceable.TwitchPollService.CanPick(GetCurrentlyPickedOrder(), index);
    }
  }
}
