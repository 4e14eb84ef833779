/*
 * Runs one villager's life. SetUp creates fresh state, a name and a role based on the profession's
 * logic type. Restore rebuilds the role from the saved per-profession state that matches the
 * villager's id. Both paths register the villager, create the effects manager and start a periodic
 * SlowUpdate. Each tick updates housing, speed, decisions, perk updates and hunger. The decision
 * step chooses between leaving, fulfilling a need, taking a task from the role, or walking to the
 * nearest hearth to idle. Profession changes pass through a TransitionRole while the new workplace
 * is reserved. Death or departure tears down the timer, brains, role and effects before the
 * villager is unregistered and its object destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Characters.Creatures;
using Rendania.Model.Effects;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Services.World;
using JetBrains.Annotations;
using Pathfinding;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

namespace Rendania.Characters.Villagers
{
    public class Villager : Actor
    {
        /// <summary>
        /// Interval in seconds passed to RXService.Interval, which drives SlowUpdate.
        /// </summary>
        private const float updateDelta = 0.5f;

        /// <summary>
        /// Per-villager serialized data that nearly every getter and check reads; Restore swaps in
        /// a saved instance.
        /// </summary>
        public VillagerState state;

        public VillagerView view;
        public VillagerSounds sounds;

        public Model.ProfessionModel professionModel;
        public VillagerNeedsBrain needsBrain;
        public VillagerLeavingBrain leavingBrain;
        public Model.RaceModel raceModel;
        /// <summary>
        /// Current profession behaviour. ChangeProfession replaces it with a TransitionRole, then
        /// installs the real role through SetUpRole.
        /// </summary>
        public Role role;

        /// <summary>
        /// When not empty, GetDisplayName shows this followed by a faction sprite tag instead of
        /// the race display name.
        /// </summary>
        public string externalName;

        public VillagerEffectsManager effectsManager;

        /// <summary>
        /// Subscription to the periodic SlowUpdate, disposed in MakeLastBreath and in OnDisable.
        /// </summary>
        private IDisposable mainRoutine;
        /// <summary>
        /// Lets StopIdling cancel the current walk to a hearth that GoToIdle started.
        /// </summary>
        private CancellationTokenSource idleCancellationToken;
        /// <summary>
        /// Housing need, re-evaluated on every tick by UpdateHousing.
        /// </summary>
        private VillagerNeed homeNeed = new Homeless();

        #region Getters

        public string Profession => state.profession;
        public string Race => state.race;
        /// <summary>
        /// Game time since the previous SlowUpdate finished, because lastUpdate is stamped at the
        /// end of each tick and in SetUpUpdates.
        /// </summary>
        public float DeltaTime => GameTime - state.lastUpdate;
        public VillagerPerksState Perks => state.perks;

        public override ActorView ActorView => view;
        public override ActorState ActorState => state;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Rebuilds a loaded villager. Unlike SetUp it keeps the saved id, name and arrival time,
        /// and it does not call StateService.Register. The brains and role are restored before
        /// SetUpUpdates, so the first tick finds them ready.
        /// </summary>
        public void Restore(VillagerState state)
        {
            this.state = state;
            RestorePose();
            SetUpRace();
            // The role's data comes from the saved per-profession list, looked up by this
            // villager's Id; GetProfessionState throws if no entry is found.
            SetUpRole(RestoreRoleFromProffesion());
            VillagersService.Register(this);
            needsBrain.Restore(this);
            leavingBrain.Restore(this);
            role.Restore();
            SetUpEffectsManager();
            SetUpUpdates();
        }

        /// <summary>
        /// Sets up a newly spawned villager, so state must already hold race, gender and
        /// profession. SetUpRace runs first because GetRandomName reads raceModel's name lists.
        /// </summary>
        public void SetUp()
        {
            SetUpRace();
            SetUpInitialState();
            SetUpRole(GetRoleFromProffesion());
            SetUpBrains();
            VillagersService.Register(this);
            StateService.Register(state);
            SetUpEffectsManager();
            SetUpUpdates();
        }

        private void SetUpInitialState()
        {
            state.id = StateService.GetUniqueId();
            state.arrivalTime = GameTime;
            state.name = GetRandomName();
            // The first idle walk is delayed by a random 0 to 2 seconds of game time, so
            // CanWalkIdly stays false until then.
            state.nextIdleMove = GameTime + Random.Range(0f, 2f);
        }

        /// <summary>
        /// Picks a name by gender, preferring the race's own list and falling back to the shared
        /// VillagersNames list when it is empty. For example, a race with no female names draws
        /// from VillagersNames.FemaleNames.
        /// </summary>
        private string GetRandomName()
        {
            if (state.isMale)
            {
                return raceModel.maleNames.Length == 0
                    ? ArrayShuffler.RandomElement(VillagersNames.MaleNames)
                    : ArrayShuffler.RandomElement(raceModel.maleNames);
            }

            return raceModel.femaleNames.Length == 0
                ? ArrayShuffler.RandomElement(VillagersNames.FemaleNames)
                : ArrayShuffler.RandomElement(raceModel.femaleNames);
        }

        /// <summary>
        /// lastUpdate is reset before the timer starts, so the first DeltaTime does not measure
        /// from a stale saved value.
        /// </summary>
        private void SetUpUpdates()
        {
            state.lastUpdate = GameTime;
            mainRoutine = RXService.Interval(updateDelta, true)
                .Subscribe(SlowUpdate);
            // OnGameReady triggers one SlowUpdate of its own, in addition to the timer.
            CallWhenGameReady(OnGameReady);
        }

        private void OnGameReady() => SlowUpdate(0);


        private void SetUpRace() => raceModel = MB.Settings.GetRace(Race);

        /// <summary>
        /// A fresh manager's Restore re-announces any resolve effects already stored in state to
        /// ResolveService.
        /// </summary>
        private void SetUpEffectsManager()
        {
            effectsManager = new VillagerEffectsManager(this);
            effectsManager.Restore();
        }

        /// <summary>
        /// Caches the profession model for the current state.profession. ChangeProfession calls
        /// this again after it writes the new profession.
        /// </summary>
        private void SetUpRole(Role role)
        {
            professionModel = MB.Settings.GetProfessionModel(state.profession);
            this.role = role;
        }

        private void SetUpBrains()
        {
            needsBrain.SetUp(this);
            leavingBrain.SetUp(this);
        }

        /// <summary>
        /// Builds a new role from the profession's Logic, passing the current workId and
        /// workplaceIndex; Builder takes only the villager. A logic type not listed throws
        /// NotImplementedException with the profession name.
        /// </summary>
        private Role GetRoleFromProffesion()
        {
            var profession = MB.Settings.GetProfessionModel(state.profession);
            return profession.Logic switch
            {
                Model.ProfessionLogic.Clerk => new Clerk(this, state.profession, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.Builder => new Builder(this),
                Model.ProfessionLogic.Farmer => new Farmer(this, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.WorkshopWorker => new WorkshopWorker(this, state.profession, state.workId,
                    state.workplaceIndex),
                Model.ProfessionLogic.Miner => new Miner(this, state.profession, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.FireKeeper => new FireKeeper(this, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.Gatherer => new Gatherer(this, state.profession, state.workId,
                    state.workplaceIndex),
                Model.ProfessionLogic.Forager => new Forager(this, state.profession, state.workId,
                    state.workplaceIndex),
                Model.ProfessionLogic.CollectorWorker => new CollectorWorker(this, state.profession, state.workId,
                    state.workplaceIndex),
                Model.ProfessionLogic.Scout => new Scout(this, state.profession, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.BlightFighter => new BlightFighter(this, state.profession, state.workId,
                    state.workplaceIndex),
                Model.ProfessionLogic.Geologist =>
                    new Geologist(this, state.profession, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.RainCatcherWorker =>
                    new RainCatcherWorker(this, state.profession, state.workId, state.workplaceIndex),
                Model.ProfessionLogic.Hauler => new Hauler(this, state.profession, state.workId, state.workplaceIndex),
                _ => throw new NotImplementedException(state.profession)
            };
        }

        /// <summary>
        /// The loaded-game counterpart of GetRoleFromProffesion. Each logic type constructs its
        /// role from its own saved list in StateService.Actors, matched by Id.
        /// </summary>
        private Role RestoreRoleFromProffesion()
        {
            var profession = MB.Settings.GetProfessionModel(state.profession);
            return profession.Logic switch
            {
                Model.ProfessionLogic.Clerk => new Clerk(this,
                    GetProfessionState(StateService.Actors.clerks, Id)),
                Model.ProfessionLogic.Builder => new Builder(this,
                    GetProfessionState(StateService.Actors.builders, Id)),
                Model.ProfessionLogic.Farmer => new Farmer(this,
                    GetProfessionState(StateService.Actors.farmers, Id)),
                Model.ProfessionLogic.WorkshopWorker => new WorkshopWorker(this,
                    GetProfessionState(StateService.Actors.workshopWorkers, Id)),
                Model.ProfessionLogic.Miner => new Miner(this,
                    GetProfessionState(StateService.Actors.miners, Id)),
                Model.ProfessionLogic.FireKeeper => new FireKeeper(this,
                    GetProfessionState(StateService.Actors.fireKeepers, Id)),
                Model.ProfessionLogic.Gatherer => new Gatherer(this,
                    GetProfessionState(StateService.Actors.gatherers, Id)),
                Model.ProfessionLogic.Forager => new Forager(this,
                    GetProfessionState(StateService.Actors.foragers, Id)),
                Model.ProfessionLogic.CollectorWorker => new CollectorWorker(this,
                    GetProfessionState(StateService.Actors.collectorWorkers, Id)),
                Model.ProfessionLogic.Scout => new Scout(this,
                    GetProfessionState(StateService.Actors.scouts, Id)),
                Model.ProfessionLogic.BlightFighter => new BlightFighter(this,
                    GetProfessionState(StateService.Actors.blightFighters, Id)),
                Model.ProfessionLogic.Geologist => new Geologist(this,
                    GetProfessionState(StateService.Actors.geologists, Id)),
                Model.ProfessionLogic.RainCatcherWorker => new RainCatcherWorker(this,
                    GetProfessionState(StateService.Actors.rainCatcherWorkers, Id)),
                Model.ProfessionLogic.Hauler => new Hauler(this,
                    GetProfessionState(StateService.Actors.haulers, Id)),
                _ => throw new NotImplementedException(state.profession)
            };
        }

        /// <summary>
        /// Returns the entry whose id matches. It throws with the profession and id rather than
        /// handing null to a role constructor.
        /// </summary>
        private T GetProfessionState<T>(IList<T> list, int id) where T : class, IIdentifiable
        {
            var newState = list.GetById(id);
            if (newState == null)
            {
                throw new Exception($"Can't find state for {state.profession} with id {id}");
            }

            return newState;
        }

        /// <summary>
        /// The steps run in this order: housing, speed, decisions, perk updates, hunger. lastUpdate
        /// is stamped only afterwards, so any read of DeltaTime during the tick covers the whole
        /// gap since the previous one.
        /// </summary>
        private void SlowUpdate(long delta)
        {
            UpdateHousing();
            UpdateSpeed();
            UpdateState();
            UpdateEffects();
            UpdateHunger();
            state.lastUpdate = GameTime;
        }

        #endregion

        /// <summary>
        /// A chain of guards ends the tick early in several cases: while paused, when dead or
        /// confused, when already leaving, or when a need is about to be fulfilled. After that,
        /// leaving beats needs, and needs beat work. Idling is the last fallback.
        /// </summary>
        private void UpdateState()
        {
            if (TimeScaleService.IsPaused())
            {
                return;
            }

            if (!CanChangeState())
            {
                return;
            }

            if (leavingBrain.IsLeaving())
            {
                return;
            }

            if (needsBrain.IsAboutToFulfillNeed())
            {
                return;
            }

            // The idle walk is cancelled before leaving, so the two movements do not compete.
            if (leavingBrain.ShouldLeave())
            {
                StopIdling();
                Leave();
                return;
            }

            // The role is busy with a task, so nothing else is decided this tick.
            if (!IsReadyForTasks())
            {
                return;
            }

            // Needs are pursued only when the role allows rest; the fulfilment runs without being
            // awaited.
            if (needsBrain.FeelsAnyNeed() && role.CanRest())
            {
                StopIdling();
                needsBrain.TryFulfill().Forget();
                return;
            }

            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.carriedGood.IsNone(),
                    $"{this} is Idle but it still caries {state.carriedGood} with him");
            }

            // LookForNewTask may assign work, so readiness is checked again afterwards to see
            // whether a task was taken.
            role.LookForNewTask();

            // The role stopped being ready, meaning it accepted a task, so idling is cancelled and
            // the villager is flagged as working.
            if (!IsReadyForTasks())
            {
                StopIdling();
                MarkAsWorking();
            }

            // No task was found. The villager walks to the nearest active hearth once it is
            // standing still and nextIdleMove has passed. The hearth may be null and is passed on
            // unchanged.
            if (IsReadyForTasks() && CanWalkIdly())
            {
                GoToIdle(GetNearestFireplace());
                return;
            }
        }

        /// <summary>
        /// Each walk gets a new token so StopIdling can cancel it. The next idle move is 30 to 60
        /// seconds away, so at GameTime 100 it falls between 130 and 160.
        /// </summary>
        private void GoToIdle(Building building)
        {
            idleCancellationToken = new CancellationTokenSource();
            state.nextIdleMove = GameTime + Random.Range(30f, 60f);
            MarkAsIdling();
            role.GoTo(building, MapObjects.AnimHookType.Resting, idleCancellationToken).Forget();
        }

        [CanBeNull]
        private Hearth GetNearestFireplace()
        {
            return BuildingsFinderService.FindNearestActiveHearth(Position);
        }

        private void UpdateHousing() => homeNeed.UpdateStatus(this);

        /// <summary>
        /// Death by hunger comes only when stacks exceed the tolerance. With a hungerTolerance of
        /// 2, the third stack kills.
        /// </summary>
        private void UpdateHunger()
        {
            if (IsAlive() && HasReachedMaxHungerStacks())
            {
                Die(VillagerLossType.Death, reasonKey: "Villagers_DeathReason_Hunger");
            }
        }

        private bool HasReachedMaxHungerStacks() =>
            effectsManager.GetStacksOf(raceModel.hungerEffect) > raceModel.hungerTolerance;

        #region Workplace

        /// <summary>
        /// True when the villager is alive, not confused, and its role reports it is ready for a
        /// task.
        /// </summary>
        public bool IsReadyForTasks() => CanChangeState() && role.IsReadyForTask();

        public bool CanChangeState() => state.isAlive && IsNotConfused();

        public bool IsWorking() => state.isWorking;

        /// <summary>
        /// The change happens in two phases. First the new workplace is reserved, a TransitionRole
        /// is swapped in, and the method waits two frames. Then the new workplace, profession and
        /// role are committed, it waits two more frames, and the reservation is released. A
        /// villager that died during the first wait only releases the reservation.
        /// </summary>
        public async UniTaskVoid ChangeProfession(string profession, ProductionBuilding building, int workplace,
            bool manual)
        {
            LogInfo(
                $"[Work] {this} will change to {profession} and will work in building {building} on {workplace} workplace!");
            // This runs while workId still points at the old building. Once inWorkplaceTransition
            // is set, HasWorkplace returns false and the old perks could no longer be found.
            RemoveWorkplacePerks();

            if (building != null)
            {
                building.ReserveWorkplace(workplace);
            }

            role.Dispose();
            role = new TransitionRole(profession, this);
            // While this flag is true, HasWorkplace is false and GetWorkplace returns null.
            state.inWorkplaceTransition = true;
            await WaitInTransition(building, workplace);

            if (!state.isAlive)
            {
                LogInfo($"[Work] {this} died during change to {profession}!");
                if (building != null)
                {
                    building.FreeReservedWorkplace(workplace);
                }

                return;
            }

            // A null building is stored as id 0, which HasWorkplace treats as having no workplace.
            state.workId = building != null ? building.Id : 0;
            state.lastWorkId = state.workId;
            state.workplaceIndex = workplace;
            state.profession = profession;
            state.inWorkplaceTransition = false;

            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.carriedGood.IsNone(),
                    $"{Id} changed profession to {profession} but it has some goods in hands!");
            }

            MarkAsWorking();
            SetUpRole(GetRoleFromProffesion());
            AddWorkplacePerks(building);
            // The view is told whether the new profession is the default one and whether the
            // change was manual.
            view.ShowChangingProfession(profession == MB.Settings.DefaultProfession.Name, manual);
            await WaitInTransition(building, workplace);

            // The reservation is held through the second wait and released only after the new role
            // is in place.
            if (building != null)
            {
                building.FreeReservedWorkplace(workplace);
            }
        }

        private void AddWorkplacePerks(ProductionBuilding building)
        {
            if (building != null)
            {
                WorkplacesService.WorkplaceJoined(this, building);
            }
        }

        private void RemoveWorkplacePerks()
        {
            if (HasWorkplace())
            {
                WorkplacesService.WorkplaceLeft(this, GetWorkplace() as ProductionBuilding);
            }
        }

        /// <summary>
        /// Waits two Update frames, cancelled if the object is destroyed. On cancellation it frees
        /// the reserved workplace and swallows the exception, so the caller's code after the await
        /// still runs.
        /// </summary>
        private async UniTask WaitInTransition(ProductionBuilding building, int workplace)
        {
            try
            {
                await UniTask.DelayFrame(2, PlayerLoopTiming.Update, GetDestroyToken());
            }
            catch (OperationCanceledException)
            {
                if (building != null)
                {
                    building.FreeReservedWorkplace(workplace);
                }
            }
        }

        /// <summary>
        /// A house id of zero or below means the villager has no house.
        /// </summary>
        public House GetHouse()
        {
            if (state.house <= 0)
            {
                return null;
            }

            return BuildingsService.GetHouse(state.house);
        }

        #endregion

        #region Life and Death

        /// <summary>
        /// The stored reason is what VillagerLeavingBrain.GetLeaveReason reports instead of its
        /// default key.
        /// </summary>
        public void Leave(string reason = null)
        {
            state.lossReasonKey = reason;
            leavingBrain.Leave().Forget();
        }

        /// <summary>
        /// A synchronous entry point that ignores villagers already dead and runs DieAsync without
        /// awaiting it.
        /// </summary>
        public void Die(VillagerLossType lossType, string reasonKey, bool showDying = true, float duration = 25f,
            Model.Sound.SoundModel extraSound = null)
        {
            if (!state.isAlive)
            {
                return;
            }

            DieAsync(lossType, reasonKey, showDying, duration, extraSound).Forget();
        }

        /// <summary>
        /// If an effect can save the villager, it handles the loss and nothing else changes.
        /// Otherwise isAlive is cleared before the teardown, so repeated calls return early.
        /// </summary>
        public async UniTask DieAsync(VillagerLossType lossType, string reasonKey, bool showDying = true,
            float duration = 25f, Model.Sound.SoundModel extraSound = null)
        {
            if (!state.isAlive)
            {
                return;
            }

            if (EffectsService.CanSaveVillager())
            {
                EffectsService.SaveVillager(this, lossType, reasonKey);
                return;
            }

            Log.Info($"{this} will die. Reason: {reasonKey}");
            state.isAlive = false;
            state.lossType = lossType;
            state.lossReasonKey = reasonKey;
            await MakeLastBreath(showDying, duration, extraSound);
        }

        /// <summary>
        /// Teardown order: stop the timer and brains, then drop workplace perks while state still
        /// names the workplace. Next the role and effects are disposed, the house is vacated, stats
        /// are recorded, navigation stops, the death is shown and penalties apply. After one yield
        /// the villager is unregistered, and the object is destroyed after duration seconds.
        /// </summary>
        private async UniTask MakeLastBreath(bool showDying, float duration, Model.Sound.SoundModel extraSound)
        {
            mainRoutine.Dispose();
            needsBrain.StopCurrentAction();
            leavingBrain.Dispose();
            RemoveWorkplacePerks();
            role.Dispose();
            effectsManager.Dispose();
            GetHouse()?.Leave(this);
            StatsService.VillagerDied(this);
            navAgent.isStopped = true;
            view.ShowDying(showDying, extraSound);
            ApplyPenalties();
            await Tasks.Yield(GetDestroyToken());
            VillagersService.Unregister(this);
            StateService.Unregister(state);
            Destroy(gameObject, duration);
        }

        /// <summary>
        /// Applies the race's death effects and any extra death effects stored in state, with
        /// context None and 0. It is skipped entirely while villager death effects are blocked.
        /// </summary>
        private void ApplyPenalties()
        {
            if (EffectsService.IsVillagerDeathEffectBlocked.Value)
            {
                return;
            }

            foreach (var effect in raceModel.deathEffects)
            {
                effect.Apply(EffectContextType.None, 0);
            }

            foreach (var effect in StateService.Effects.additionalDeathEffects)
            {
                MB.Settings.GetEffect(effect).Apply(EffectContextType.None, 0);
            }
        }

        #endregion

        protected override void OnPicked() => UI.VillagerPanel.Instance.Show(this);

        /// <summary>
        /// This is a direct cast, so asking for a role type the villager does not hold throws
        /// InvalidCastException.
        /// </summary>
        public T GetRole<T>() where T : Role => (T)role;

        public override string ToString() => role.ToString();


        #region Behaviour

        private void UpdateSpeed() => navAgent.speed = RoadsService.GetSpeedFor(this);

        /// <summary>
        /// Idle walking is allowed only when the nav agent has stopped and nextIdleMove has passed.
        /// Because StopIdling zeroes nextIdleMove, a stopped villager can idle on the next check.
        /// </summary>
        private bool CanWalkIdly() => navAgent.velocity.magnitude <= 0 && GameTime > state.nextIdleMove;

        private Storage GetStorage() => StorageService.GetStorage();

        public void ShowPicked() => view.ShowPicked(state.isAlive);

        /// <summary>
        /// A good in hand wins first, then a good locked for this villager in the main storage,
        /// otherwise Good.None.
        /// </summary>
        public Model.Good GetCarriedOrLockedGood()
        {
            if (!state.carriedGood.IsNone())
            {
                return state.carriedGood;
            }

            if (GetStorage().HasLockedGoodFor(Id))
            {
                return GetStorage().PeekLock(Id);
            }

            return Model.Good.None;
        }

        /// <summary>
        /// Walks the list backwards and rechecks the index, so entries removed by a perk's OnUpdate
        /// during the loop do not shift unvisited items or push i out of range.
        /// </summary>
        private void UpdateEffects()
        {
            for (int i = state.perks.dynamicPerks.Count - 1; i >= 0; i--)
            {
                if (state.perks.dynamicPerks.HasIndex(i))
                {
                    var perkState = state.perks.dynamicPerks[i];
                    MB.Settings.GetVillagerPerk(perkState.model).OnUpdate(this, perkState);
                }
            }
        }

        /// <summary>
        /// Null checks cover disabling before SetUp or Restore has assigned the routine and role.
        /// </summary>
        private void OnDisable()
        {
            mainRoutine?.Dispose();
            role?.StopCurrentAction();
        }

        public void AddEffect(Model.ResolveEffectModel effect) => effectsManager.AddEffect(effect);

        public void RemoveEffect(Model.ResolveEffectModel effect) => effectsManager.RemoveEffect(effect);

        public bool IsImpactedBy(Model.ResolveEffectModel effect) => effectsManager.IsImpactedBy(effect);

        public int GetResolveImpact() => effectsManager.GetResolveImpact();

        public int GetResolveImpact(Model.ResolveEffectModel effect) => effectsManager.GetResolveImpact(effect);

        public bool HaveHouse() => state.house > 0;

        /// <summary>
        /// A workplace counts only when its id is positive and no profession change is in progress.
        /// </summary>
        public bool HasWorkplace() => state.workId > 0 && !state.inWorkplaceTransition;


        public Building GetWorkplace()
        {
            if (!HasWorkplace())
            {
                return null;
            }

            return BuildingsService.GetBuilding(state.workId);
        }

        /// <summary>
        /// Meant for villagers already lost. Builds the alert text from the loss type, display name
        /// and profession display name; any other loss type throws.
        /// </summary>
        public string GetLossText()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(state.isAlive);
            }

            return state.lossType switch
            {
                VillagerLossType.Death => GetText("villagers_DeathAlert", GetDisplayName(), professionModel.displayName),
                VillagerLossType.Leave => GetText("Villagers_LeavingAlert", GetDisplayName(),
                    professionModel.displayName),
                _ => throw new NotImplementedException(state.lossType.ToString())
            };
        }

        public string GetDisplayName()
        {
            if (!externalName.IsNone())
            {
                return externalName + " <sprite name=" + MB.Settings.twitchConfig.townFaction.Name.ToLowerInvariant() +
                       ">";
            }

            return raceModel.displayName.Text;
        }

        public string GetLossDescription()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(state.isAlive);
            }

            return GetText("Villagers_LossDescription", GetText(state.lossReasonKey));
        }

        /// <summary>
        /// Cancels any idle walk, then prepares a new token and zeroes nextIdleMove, so idling may
        /// resume as soon as the villager stops.
        /// </summary>
        private void StopIdling()
        {
            idleCancellationToken?.Cancel();
            idleCancellationToken = new CancellationTokenSource();
            state.nextIdleMove = 0;
        }

        private void MarkAsIdling() => state.isWorking = false;

        private void MarkAsWorking() => state.isWorking = true;


        #endregion

        #region Perks

        /// <summary>
        /// Matches by the villager effect's name in weatherPerks.
        /// </summary>
        public bool IsAffectedBy(Model.ConditionalSeasonalEffectModel conditionalEffect) =>
            state.perks.weatherPerks.Contains(conditionalEffect.villagerEffect.Name);

        /// <summary>
        /// The perk is always applied, but its name is recorded in otherPerks only when IsPerk is
        /// true. RemoveOtherPerk mirrors this.
        /// </summary>
        public void ApplyOtherPerk(VillagerPerkModel perk)
        {
            perk.Apply(this);

            if (perk.IsPerk)
            {
                state.perks.otherPerks.Add(perk.Name);
            }
        }

        public void RemoveOtherPerk(VillagerPerkModel perk)
        {
            perk.Remove(this);

            if (perk.IsPerk)
            {
                state.perks.otherPerks.Remove(perk.Name);
            }
        }

        #endregion

        #region Misc

        public bool IsAlive() => state.isAlive;

        public bool IsHungry() => IsImpactedBy(raceModel.hungerEffect);

        /// <summary>
        /// The villager's own speed factor plus the bonus granted to its profession.
        /// </summary>
        public override float GetSpeedFactor() => state.perks.speedFactor +
                                                  EffectsService.GetProfessionBonusSpeed(Profession);

        #endregion

        #region Debug

        private void LogState() => LogInfo(role.GetState());

        private void LogField() => LogInfo($"Standing on: {Position.ToGrid()}");

        #endregion
    }
}
