/*
 * Drives hooked effects by routing each hook of an active effect to the monitor for its hook type.
 * Once the game is ready, it registers itself as the preview provider and monitors the effects
 * already active in state. Each update drains the shared toAdd and toRemove queues: new effects
 * get fresh hook states and are monitored, and removed ones are unhooked. An effect can exist as a
 * normal and a removal-hook variant, told apart by isRemovalHook and matched by model name and
 * context id. Preview queries go to the matching monitor, and the monitors are disposed on
 * destroy.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Effects;
using Rendania.Services;

namespace Rendania.Controller.Effects {
	public class HookedEffectsController : GameMB, IHookedEffectsPreviewProvider {

		/// <summary>
		/// Read from StateService on every access; the same object holds activeEffects, toAdd and
		/// toRemove.
		/// </summary>
		private GameHookedEffectsState State => StateService.HookedEffects;
		
		private void Start()
		{
			CallWhenGameReady(SetUp);
			SetUpUpdate(SelfUpdate, true);
		}

		private void SetUp()
		{
			SetAsPreviewProvider();
			MonitorCurrentEffects();
		}

		private void SetAsPreviewProvider()
		{
			GameBlackboardService.HookedEffectsPreviewProvider.Value = this;
		}

		private void MonitorCurrentEffects()
		{
			// Effects already active already carry their hook states, so they are monitored
			// without PrepareState; new effects go through StartNewEffect instead.
			foreach (var effectState in StateService.HookedEffects.activeEffects)
				MonitorEffect(effectState, GetEffectModel(effectState));
		}

		private void MonitorEffect(HookedEffectState state, HookedEffectModel model)
		{
			// hookIndex pairs each HookState with the hook model at the same position: the third
			// state gets hooks[2], or removalHooks[2] for a removal variant. This holds because
			// PrepareState builds state.hooks from the same array in the same order.
			var hookIndex = 0;
			foreach (var hookState in state.hooks)
				MonitorHook(hookState, state.isRemovalHook ? model.removalHooks[hookIndex++] : model.hooks[hookIndex++], state, model);
		}

		/// <summary>
		/// Each HookLogicType maps to one monitor field. A type without a case reaches the throw,
		/// so a new hook type needs a case here, a field and a Dispose call in OnDestroy.
		/// </summary>
		private IHookMonitor GetMonitorFor(HookLogicType type)
		{
			switch (type) {
				case HookLogicType.VillagerDeath:
					return villagerDeathMonitor;
				case HookLogicType.GoodProducedByCategory:
					return goodProducedByCategoryMonitor;
				case HookLogicType.GoodProducedByList:
					return goodProducedByListMonitor;
				case HookLogicType.GoodProduced:
					return goodProducedMonitor;
				case HookLogicType.ReputationGained:
					return reputationGainedMonitor;
				case HookLogicType.ReputationPenaltyGained:
					return reputationPenaltyGainedMonitor;
				case HookLogicType.GladeDiscovered:
					return gladeDiscoveredMonitor;
				case HookLogicType.GameTimePassed:
					return gameTimePassedMonitor;
				case HookLogicType.SeasonChange:
					return seasonChangeMonitor;
				case HookLogicType.SeasonsAmount:
					return seasonsAmountMonitor;
				case HookLogicType.RelicResolved:
					return relicResolvedMonitor;
				case HookLogicType.RelicsInProgress:
					return relicsInProgressHooksMonitor;
				case HookLogicType.TraderValueSold:
					return traderValueSoldMonitor;
				case HookLogicType.HostilityLevelChangedHook:
					return hostilityLevelChangedHooksMonitor;
				case HookLogicType.NaturalResourceDepleted:
					return naturalResourceDepletedHooksMonitor;
				case HookLogicType.NeedFulfilled:
					return needsFulfilledMonitor;
				case HookLogicType.VillagersAmount:
					return villagersAmountMonitor;
				case HookLogicType.ProfessionTagAmount:
					return professionTagAmountMonitor;
				case HookLogicType.TradeRouteStarted:
					return tradeRouteStartedMonitor;
				case HookLogicType.ActiveTradeRoutes:
					return activeTradeRoutesMonitor;
				case HookLogicType.TradeRouteCollected:
					return tradeRouteCollectedMonitor;
				case HookLogicType.TradeRouteWithMinValueCollected:
					return tradeRouteWithMinValueCollectedMonitor;
				case HookLogicType.TradeTownStandingLeveledUp:
					return tradeTownStandingLeveledUpMonitor;
				case HookLogicType.HubLeveledUp:
					return hubsLevelMonitor;
				case HookLogicType.CystsAmount:
					return cystsAmountMonitor;
				case HookLogicType.CystRemoved:
					return cystsRemovedMonitor;
				case HookLogicType.BuildingsWithBlightLevel:
					return buildingsWithBlightLevelMonitor;
				case HookLogicType.OngoingHearthCorruption:
					return ongoingHearthCorruptionMonitor;
				case HookLogicType.YearChange:
					return yearChangeHookMonitor;
				case HookLogicType.UniqueBuildingsOwned:
					return uniqueBuildingsOwnedMonitor;
				case HookLogicType.TraderArrival:
					return traderArrivalMonitor;
				case HookLogicType.NewcomersAccepted:
					return newcomersAcceptedMonitor;
				case HookLogicType.DepositDepleted:
					return depositDepletedMonitor;
				case HookLogicType.DepositChargeUsed:
					return depositChargeUsedMonitor;
				case HookLogicType.ReputationPointGained:
					return reputationPointGainedMonitor;
				case HookLogicType.GoodStoredAmount:
					return goodStoredAmountHooksMonitor;
				case HookLogicType.EnginesAmount:
					return enginesAmountHooksMonitor;
				case HookLogicType.WaterUsed:
					return waterUsedHooksMonitor;
				case HookLogicType.WaterTankFull:
					return waterTankFullHooksMonitor;
				case HookLogicType.ExpectedCorruption:
					return expectedCorruptionMonitor;
				case HookLogicType.NeedSatisfiedByList:
					return needSatisfiedByListMonitor;
				case HookLogicType.GoodsSacrificedInTime:
					return goodsSacrificedInTimeMonitor;
				case HookLogicType.VillagerHousedInUpgradedHouse:
					return villagerHousedInUpgradedHouseHooksMonitor;
			}

			throw new NotImplementedException(type.ToString());
		}

		private void MonitorHook(HookState state, HookLogic model, HookedEffectState effectState, HookedEffectModel effectModel)
		{
			// Monitoring dispatches on the model's Type and removal on the stored state.type; they
			// agree because PrepareState copies h.Type into each HookState.
			GetMonitorFor(model.Type).Monitor(state, model, effectModel, effectState);
		}

		private void RemoveHook(HookState state)
		{
			GetMonitorFor(state.type).Remove(state);
		}

		private void SelfUpdate()
		{
			// Walking backwards lets RemoveAt drop each entry without shifting entries not yet
			// visited. It also starts queued effects in reverse order: a queue of [A, B] starts B,
			// then A.
			for (var i = State.toAdd.Count - 1; i >= 0; i--) {
				StartNewEffect(State.toAdd[i], GetEffectModel(State.toAdd[i]));
				State.toAdd.RemoveAt(i);
			}

			// Additions are processed first, so an effect added and removed within the same update
			// is already active when its removal runs.
			for (var i = State.toRemove.Count - 1; i >= 0; i--) {
				// Each entry pairs an effect name (Key) with a context id (Value).
				RemoveEffect(GetEffectModel(State.toRemove[i].Key), State.toRemove[i].Value);
				State.toRemove.RemoveAt(i);
			}
		}

		private void StartNewEffect(HookedEffectState state, HookedEffectModel model)
		{
			// PrepareState has to run first, because MonitorEffect iterates state.hooks.
			PrepareState(state, model);
			MonitorEffect(state, model);
			State.activeEffects.Add(state);
		}

		private void PrepareState(HookedEffectState state, HookedEffectModel model)
		{
			// Builds one fresh HookState per hook model, holding only its type, and replaces any
			// earlier hooks array on the state.
			state.hooks = Array.ConvertAll(state.isRemovalHook ? model.removalHooks : model.hooks, h => new HookState {
				type = h.Type
			});
		}
		
		private HookedEffectState FindEffectStateFor(HookedEffectModel model, int contextId, bool isRemoval)
		{
			// Matches model name, context id and removal flag; Find returns the first match, so
			// each removal drops one matching state.
			return State.activeEffects.Find(s => s.model == model.Name && s.contextId == contextId && s.isRemovalHook == isRemoval);
		}

		private void RemoveEffect(HookedEffectModel model, int contextId)
		{
			// Removes the normal hooks, then the removal-hook variant with the same context id
			// when the model has removal hooks.
			RemoveHooksFor(model, contextId, false);
			
			if (model.hasRemovalHooks)
				RemoveHooksFor(model, contextId, true);
		}

		private void RemoveHooksFor(HookedEffectModel model, int contextId, bool isRemoval)
		{
			var state = FindEffectStateFor(model, contextId, isRemoval);
			// With no matching active state, the effect is looked for in the add queue instead.
			if (state == null) {
				TryRemovingQueuedEffect(model, contextId);
				return;
			}

			// The state leaves activeEffects before its hooks are detached from their monitors.
			State.activeEffects.Remove(state);
			foreach (var hookState in state.hooks)
				RemoveHook(hookState);
		}

		private void TryRemovingQueuedEffect(HookedEffectModel model, int contextId)
		{
			// Matches on name and context id only.
			var state = State.toAdd.Find(s => s.model == model.Name && s.contextId == contextId);
			if (state == null) {
				// A removal that matches nothing is only logged, not treated as an error.
				Log.Info($"Trying to remove {model.Name} effect but no such effect is active!");
				return;
			}
			
			State.toAdd.Remove(state);
		}

		private HookedEffectModel GetEffectModel(HookedEffectState effect)
		{
			return GetEffectModel(effect.model);
		}
		
		private HookedEffectModel GetEffectModel(string effectName)
		{
			// Returns null if the named effect is not a HookedEffectModel.
			return Settings.GetEffect(effectName) as HookedEffectModel;
		}

		/// <summary>
		/// Preview getters forward to the monitor for the hook's type; HookMonitor returns 0 for
		/// each unless a monitor overrides it.
		/// </summary>
		public int GetFiredAmountPreview(HookLogic model)
		{
			return GetMonitorFor(model.Type).GetFiredAmountPreview(model);
		}

		public int GetInitAmount(HookLogic model)
		{
			return GetMonitorFor(model.Type).GetInitAmount(model);
		}
		
		public float GetInitFloatAmount(HookLogic model)
		{
			return GetMonitorFor(model.Type).GetInitFloatAmount(model);
		}

		public int GetInitProgress(HookLogic model)
		{
			return GetMonitorFor(model.Type).GetInitProgress(model);
		}

		public float GetInitProgressFloat(HookLogic model)
		{
			return GetMonitorFor(model.Type).GetInitProgressFloat(model);
		}

		/// <summary>
		/// Disposing a monitor disposes the trackers it holds (see HookMonitor.Dispose).
		/// </summary>
		private void OnDestroy()
		{
			goodProducedMonitor.Dispose();
			goodProducedByCategoryMonitor.Dispose();
			goodProducedByListMonitor.Dispose();
			villagerDeathMonitor.Dispose();
			reputationGainedMonitor.Dispose();
			reputationPenaltyGainedMonitor.Dispose();
			gladeDiscoveredMonitor.Dispose();
			gameTimePassedMonitor.Dispose();
			seasonChangeMonitor.Dispose();
			seasonsAmountMonitor.Dispose();
			relicResolvedMonitor.Dispose();
			relicsInProgressHooksMonitor.Dispose();
			traderValueSoldMonitor.Dispose();
			hostilityLevelChangedHooksMonitor.Dispose();
			naturalResourceDepletedHooksMonitor.Dispose();
			needsFulfilledMonitor.Dispose();
			villagersAmountMonitor.Dispose();
			professionTagAmountMonitor.Dispose();
			tradeRouteStartedMonitor.Dispose();
			activeTradeRoutesMonitor.Dispose();
			tradeRouteCollectedMonitor.Dispose();
			tradeRouteWithMinValueCollectedMonitor.Dispose();
			tradeTownStandingLeveledUpMonitor.Dispose();
			hubsLevelMonitor.Dispose();
			cystsAmountMonitor.Dispose();
			cystsRemovedMonitor.Dispose();
			buildingsWithBlightLevelMonitor.Dispose();
			ongoingHearthCorruptionMonitor.Dispose();
			yearChangeHookMonitor.Dispose();
			uniqueBuildingsOwnedMonitor.Dispose();
			traderArrivalMonitor.Dispose();
			newcomersAcceptedMonitor.Dispose();
			depositDepletedMonitor.Dispose();
			depositChargeUsedMonitor.Dispose();
			reputationPointGainedMonitor.Dispose();
			goodStoredAmountHooksMonitor.Dispose();
			enginesAmountHooksMonitor.Dispose();
			waterUsedHooksMonitor.Dispose();
			waterTankFullHooksMonitor.Dispose();
			expectedCorruptionMonitor.Dispose();
			needSatisfiedByListMonitor.Dispose();
			goodsSacrificedInTimeMonitor.Dispose();
			villagerHousedInUpgradedHouseHooksMonitor.Dispose();
		}

		/// <summary>
		/// Monitors are created with the controller, so they exist before SetUp first calls Monitor
		/// on them.
		/// </summary>
		private GoodProducedHooksMonitor goodProducedMonitor = new GoodProducedHooksMonitor();
		private GoodProducedByCategoryHooksMonitor goodProducedByCategoryMonitor = new GoodProducedByCategoryHooksMonitor();
		private GoodProducedByListHooksMonitor goodProducedByListMonitor = new GoodProducedByListHooksMonitor();
		private VillagerDeathHooksMonitor villagerDeathMonitor = new VillagerDeathHooksMonitor();
		private ReputationGainedHooksMonitor reputationGainedMonitor = new ReputationGainedHooksMonitor();
		private ReputationPenaltyGainedHooksMonitor reputationPenaltyGainedMonitor = new ReputationPenaltyGainedHooksMonitor();
		private GladeDiscoveredHooksMonitor gladeDiscoveredMonitor = new GladeDiscoveredHooksMonitor();
		private GameTimePassedHooksMonitor gameTimePassedMonitor = new GameTimePassedHooksMonitor();
		private SeasonChangeHooksMonitor seasonChangeMonitor = new SeasonChangeHooksMonitor();
		private SeasonsAmountMonitor seasonsAmountMonitor = new SeasonsAmountMonitor();
		private RelicResolvedHooksMonitor relicResolvedMonitor = new RelicResolvedHooksMonitor();
		private RelicsInProgressHooksMonitor relicsInProgressHooksMonitor = new RelicsInProgressHooksMonitor();
		private TraderValueSoldHooksMonitor traderValueSoldMonitor = new TraderValueSoldHooksMonitor();
		private HostilityLevelChangedHooksMonitor hostilityLevelChangedHooksMonitor = new HostilityLevelChangedHooksMonitor();
		private NaturalResourceDepletedHooksMonitor naturalResourceDepletedHooksMonitor = new NaturalResourceDepletedHooksMonitor();
		private NeedFulfilledHooksMonitor needsFulfilledMonitor = new NeedFulfilledHooksMonitor();
		private VillagersAmountHooksMonitor villagersAmountMonitor = new VillagersAmountHooksMonitor();
		private ProfessionTagAmountHooksMonitor professionTagAmountMonitor = new ProfessionTagAmountHooksMonitor();
		private TradeRouteStartedMonitor tradeRouteStartedMonitor = new TradeRouteStartedMonitor();
		private TradeRouteCollectedMonitor tradeRouteCollectedMonitor = new TradeRouteCollectedMonitor();
		private ActiveTradeRoutesMonitor activeTradeRoutesMonitor=new ActiveTradeRoutesMonitor();
		private TradeRouteWithMinValueCollectedMonitor tradeRouteWithMinValueCollectedMonitor = new TradeRouteWithMinValueCollectedMonitor();
		private TradeTownStandingLeveledUpMonitor tradeTownStandingLeveledUpMonitor = new TradeTownStandingLeveledUpMonitor();
		private HubLeveledUpMonitor hubsLevelMonitor = new HubLeveledUpMonitor();
		private CystsAmountMonitor cystsAmountMonitor = new CystsAmountMonitor();
		private CystsRemovedMonitor cystsRemovedMonitor = new CystsRemovedMonitor();
		private BuildingsWithBlightLevelMonitor buildingsWithBlightLevelMonitor = new BuildingsWithBlightLevelMonitor();
		private OngoingHearthCorruptionMonitor ongoingHearthCorruptionMonitor = new OngoingHearthCorruptionMonitor();
		private YearChangeMonitor yearChangeHookMonitor = new YearChangeMonitor();
		private UniqueBuildingsOwnedMonitor uniqueBuildingsOwnedMonitor = new UniqueBuildingsOwnedMonitor();
		private TraderArrivalMonitor traderArrivalMonitor = new TraderArrivalMonitor();
		private NewcomersAcceptedMonitor newcomersAcceptedMonitor = new NewcomersAcceptedMonitor();
		private DepositDepletedMonitor depositDepletedMonitor = new DepositDepletedMonitor();
		private DepositChargeUsedMonitor depositChargeUsedMonitor = new DepositChargeUsedMonitor();
		private ReputationPointGainedMonitor reputationPointGainedMonitor = new ReputationPointGainedMonitor();
		private GoodStoredAmountHooksMonitor goodStoredAmountHooksMonitor = new GoodStoredAmountHooksMonitor();
		private EnginesAmountHooksMonitor enginesAmountHooksMonitor = new EnginesAmountHooksMonitor();
		private WaterUsedHooksMonitor waterUsedHooksMonitor = new WaterUsedHooksMonitor();
		private WaterTankFullHooksMonitor waterTankFullHooksMonitor = new WaterTankFullHooksMonitor();
		private ExpectedCorruptionHooksMonitor expectedCorruptionMonitor = new ExpectedCorruptionHooksMonitor();
		private NeedSatisfiedByListHooksMonitor needSatisfiedByListMonitor = new NeedSatisfiedByListHooksMonitor();
		private GoodsSacrificedInTimeHooksMonitor goodsSacrificedInTimeMonitor = new GoodsSacrificedInTimeHooksMonitor();
		private VillagerHousedInUpgradedHouseHooksMonitor villagerHousedInUpgradedHouseHooksMonitor = new VillagerHousedInUpgradedHouseHooksMonitor();
	}
}
