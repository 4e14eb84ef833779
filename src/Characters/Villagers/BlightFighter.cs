/*
 * Drives a villager assigned to a blight post through three resumable jobs: burning cysts on
 * infested buildings, hauling ingredients from storage to the post, and running production there.
 * LookForNewTask picks one job in priority order (fight, then delivery, then production). Each job
 * is an async chain of steps guarded by a phase enum kept in the serialized state, so Restore can
 * re-enter the chain and skip steps already passed. Cancellation arrives as
 * OperationCanceledException; most catch blocks undo what their step set up (storage locks,
 * removal watches, view flags, reserved goods), and all of them rethrow. A subscription to cyst
 * deactivation stops a running fight, and Dispose ends it along with the post membership and the
 * state registration.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Assert = UnityEngine.Assertions.Assert;

namespace Rendania.Characters.Villagers
{
    public class BlightFighter : Role
    {
        /// <summary>
        /// The phase enums are compared with &lt; and &gt;, so the order of declaration is the
        /// order of the steps; Idle is an alias of None, value 0.
        /// </summary>
        public enum DeliveryPhase
        {
            None,
            Idle = None,
            GoingToStorage,
            GoingToPost,
        }

        public enum FightingPhase
        {
            None,
            Idle = None,
            GoingForFuel,
            GoingToCyst,
            Waiting,
            Fighting,
        }

        public enum ProducingPhase
        {
            None,
            Idle = None,
            GoingToPost,
            Producing,
        }

        /// <summary>
        /// Holds everything that must survive a save: phases, post id, target building id and the
        /// work window.
        /// </summary>
        private BlightFighterState state;
        /// <summary>
        /// Not saved as an object; Restore looks it up again from state.post.
        /// </summary>
        private BlightPost post;
        /// <summary>
        /// A single slot for the current "building removed" watch, shared by the fight steps.
        /// </summary>
        private IDisposable buildingRemovedEvent;
        /// <summary>
        /// Cyst-deactivation subscription, made by both constructors and disposed in Dispose.
        /// </summary>
        private IDisposable routine;

        protected override ActorRoleState State => state;
        public DeliveryPhase Delivery { get => state.deliveryPhase; set => state.deliveryPhase = value; }
        public ProducingPhase Producing { get => state.producingPhase; set => state.producingPhase = value; }
        public FightingPhase Fighting { get => state.fightingPhase; set => state.fightingPhase = value; }
        public float WorkStartTime => state.workStartTime;
        public float WorkEndTime => state.workEndTime;
        private BlightConfig Config => Settings.blightConfig;

        /// <summary>
        /// Used for a new hire: builds fresh state, joins the post at the given workplace and
        /// registers the state so it is saved.
        /// </summary>
        public BlightFighter(Villager villager, string profession, int postId, int workplaceIndex) : base(villager)
        {
            state = new(villager.Id, profession);
            JoinBlightPost(BuildingsService.GetBlightPost(postId), workplaceIndex);
            StateService.Register(state);
            SubscribeForSeasonChange();
        }

        private void SubscribeForSeasonChange()
        {
            routine = BlightService.OnCystsDeactivation.Subscribe(_ => OnCystsDeactivation());
        }

        /// <summary>
        /// Used when loading: takes the saved state as is and neither registers it nor joins the
        /// post; the post field stays null until Restore looks it up by id.
        /// </summary>
        public BlightFighter(Villager villager, BlightFighterState state) : base(villager)
        {
            this.state = state;
            SubscribeForSeasonChange();
        }

        private void JoinBlightPost(BlightPost post, int workplaceIndex)
        {
            this.post = post;
            state.post = post.Id;
            post.Join(workplaceIndex, villager);
        }

        /// <summary>
        /// Expects an idle role with empty hands (checked only when debug assertions are on). If no
        /// job applies, the role stays idle until the next call.
        /// </summary>
        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());
            }

            // Fighting needs all three: the right time, a free cyst anywhere, and enough fuel in
            // storage for one cyst.
            if (ShouldFight())
            {
                ExecuteFight(FindBestTarget()).Forget();
                return;
            }

            var good = GetBestGoodToObtain();
            if (!good.IsNone())
            {
                ExecuteDelivery(good).Forget();
                return;
            }

            if (post.CanStartProduction())
            {
                ExecuteProducingGoods(post.CreatePotentialProduction(villager)).Forget();
                return;
            }
        }

        /// <summary>
        /// Resumes the chain of every job whose phase is above None; each chain then skips the
        /// steps it already passed.
        /// </summary>
        public override void Restore()
        {
            base.Restore();

            post = BuildingsService.GetBlightPost(state.post);

            if (DebugModes.Assertions)
            {
                // Being on the way to the post implies the good was already taken into hand.
                Assert.IsFalse(Delivery == DeliveryPhase.GoingToPost && CarriedGood.IsNone());
            }

            if (Delivery > DeliveryPhase.None)
                ExecuteDelivery(RestoreDeliveryGood()).Forget();

            if (Producing > ProducingPhase.None)
                ExecuteProducingGoods(post.GetProductionFor(Id)).Forget();

            if (Fighting > FightingPhase.None)
                ExecuteFight(RestoreBuildingBlight()).Forget();
        }

        /// <summary>
        /// Rebuilds the fight target from the building id saved when the fight began.
        /// </summary>
        private BuildingBlight RestoreBuildingBlight()
        {
            return BuildingsService.GetBuilding(state.targetBuilding).GetBuildingBlight();
        }

        /// <summary>
        /// Before pickup the good is still the one locked in storage for this actor, so it is
        /// peeked; from GoingToPost on it is already in hand.
        /// </summary>
        private Good RestoreDeliveryGood()
        {
            return
                Delivery <= DeliveryPhase.GoingToStorage
                    ? GetStorage().PeekLock(Id)
                    : CarriedGood;
        }

        private bool ShouldFight()
        {
            return IsTimeToFigt() && AnyFreeCysts() && HasFuel();
        }

        /// <summary>
        /// True while cysts are active, or late in the Clearance season: with a preparation time of
        /// 30 and 20 left until the season changes, fighters already set out.
        /// </summary>
        private bool IsTimeToFigt()
        {
            return BlightService.AreCystsActive() || (CalendarService.Season == Season.Clearance && CalendarService.GetTimeTillNextSeasonChange() < Config.blightFightersPreparationTime);
        }

        private bool AnyFreeCysts()
        {
            return BlightService.CountGlobalFreeCysts() > 0;
        }

        /// <summary>
        /// Checks storage for one cyst's worth of fuel: the configured fuel good in the amount the
        /// post model gives per cyst.
        /// </summary>
        private bool HasFuel()
        {
            return GetStorage().IsAvailable(GetFuel());
        }

        private int GetFuelPerCyst()
        {
            return post.model.fuelPerCyst;
        }

        private Good GetFuel()
        {
            return new Good(Config.blightPostFuel.Name, GetFuelPerCyst());
        }

        /// <summary>
        /// Picks the blight with free cysts closest in straight-line distance from its building's
        /// center to the fighter; ties keep the first found, and null is returned when none has a
        /// free cyst.
        /// </summary>
        public BuildingBlight FindBestTarget()
        {
            BuildingBlight best = null;
            var minDist = float.MaxValue;

            foreach (var blight in BuildingsService.BuildingsBlights)
            {
                if (blight.GetFreeToBurnCysts() <= 0)
                    continue;

                var dist = Vector3.Distance(blight.Owner.Center, Position);
                if (best == null || dist < minDist)
                {
                    best = blight;
                    minDist = dist;
                }
            }

            return best;
        }

        /// <summary>
        /// Saves the target id for Restore and watches the target building so its removal stops the
        /// action. On cancel it returns any fuel still locked for this actor, drops the watch and
        /// gives the cyst back.
        /// </summary>
        async private UniTaskVoid ExecuteFight(BuildingBlight blight)
        {
            this.Log($"{this} is going to {blight.Owner} in order to fight");

            try
            {
                state.targetBuilding = blight.Id;
                PrepareForBuildingRemoval(blight.Owner);

                // Only a fresh fight locks a cyst; a resumed one (phase above None) skips this.
                if (Fighting == FightingPhase.None)
                    RegisterForCleaning(blight);

                await GoForFuel();
                await GoToCyst(blight);
                await WaitForFight(blight);
                await Fight(blight);
                // The fuel stays locked in storage through the trip and the burn, and is only
                // taken out once the cyst is burned.
                RemoveFuel();
                UnregisterFromCleaning(blight);
                ReleaseBuildingRemoval();
                Fighting = FightingPhase.None;
            }
            catch (OperationCanceledException)
            {
                if (GetStorage().HasLockedGoodFor(Id))
                    ReleaseGood();

                ReleaseBuildingRemoval();
                UnregisterFromCleaning(blight);
                throw;
            }
        }

        /// <summary>
        /// Walks to the hydrant nearest the villager; the fuel itself is not moved here, only
        /// locked in storage on a fresh start.
        /// </summary>
        async private UniTask GoForFuel()
        {
            if (Fighting > FightingPhase.GoingForFuel)
                return;

            var good = GetFuel();
            var hydrant = BuildingsFinderService.FindNearestHydrant(villager.Position);
            // The target's watch is set aside for the trip and put back after it.
            var targetRemovedEvent = buildingRemovedEvent;
            try
            {
                if (Fighting == FightingPhase.None)
                    LockGood(good);

                Fighting = FightingPhase.GoingForFuel;
                // This overwrites the target's watch in the field, so the release below ends only
                // the hydrant watch before the target's is put back.
                PrepareForBuildingRemoval(hydrant);
                await GoTo(hydrant, Token);
                ReleaseBuildingRemoval();
                buildingRemovedEvent = targetRemovedEvent;
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                    this.Log($"{this} breaked going for fuel to {hydrant}");

                ReleaseBuildingRemoval();
                buildingRemovedEvent = targetRemovedEvent;
                throw;
            }
        }

        private void RemoveFuel()
        {
            GetStorage().Take(Id);
        }

        private void PrepareForBuildingRemoval(Building building)
        {
            // The subscription lives on the villager, and a new call overwrites the field, so each
            // path must release the old one, or set it aside, before preparing for another
            // building.
            buildingRemovedEvent = building.IsRemoved
                .Where(v => v)
                .Subscribe(_ => StopCurrentAction())
                .AddTo(villager);
        }

        /// <summary>
        /// Clears the field after disposing, so a second call does nothing.
        /// </summary>
        private void ReleaseBuildingRemoval()
        {
            buildingRemovedEvent?.Dispose();
            buildingRemovedEvent = null;
        }

        private void RegisterForCleaning(BuildingBlight blight)
        {
            blight.LockCystFor(villager);
        }

        private void UnregisterFromCleaning(BuildingBlight blight)
        {
            blight.ReleaseCystFor(villager);
        }

        /// <summary>
        /// Holds the fighter at the cyst until the cysts go active, showing the wait flag; the flag
        /// is turned off both on success and on cancel.
        /// </summary>
        async private UniTask WaitForFight(BuildingBlight blight)
        {
            if (Fighting > FightingPhase.Waiting)
                return;

            try
            {
                Fighting = FightingPhase.Waiting;
                ShowWaitingAnim();
                await Wait(GetPreparationTimeLeft(), Token);
                CleanUpAfterWaiting();
            }
            catch (OperationCanceledException)
            {
                CleanUpAfterWaiting();
                this.Log($"{this} breaked going to the {blight}");
                throw;
            }
        }

        private void ShowWaitingAnim()
        {
            View.Show(post.model.animWaitFlag, true);
        }

        private void CleanUpAfterWaiting()
        {
            View.Show(post.model.animWaitFlag, false);
        }

        /// <summary>
        /// Three cases: active with no transition gives 0; during the activation transition, the
        /// time left in it; otherwise, for example 20 till the season change plus a transition of
        /// 10, it gives 30.
        /// </summary>
        private float GetPreparationTimeLeft()
        {
            if (BlightService.AreCystsActive() && !BlightService.IsActivationTransition())
                return 0;

            if (BlightService.IsActivationTransition())
                return BlightService.GetTransitionTimeLeft();

            return CalendarService.GetTimeTillNextSeasonChange() + Config.transitionDuration;
        }

        /// <summary>
        /// Walks to the hook point the blight gives for this villager.
        /// </summary>
        async private UniTask GoToCyst(BuildingBlight blight)
        {
            if (Fighting > FightingPhase.GoingToCyst)
                return;

            try
            {
                Fighting = FightingPhase.GoingToCyst;
                await GoTo(blight.GetAnimHookToBurn(villager), Token);
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked going to the {blight.Owner}");
                throw;
            }
        }

        /// <summary>
        /// Has no phase guard, so resuming in the Fighting phase waits the full burning time again
        /// and resets the work window.
        /// </summary>
        async private UniTask Fight(BuildingBlight blight)
        {
            try
            {
                Fighting = FightingPhase.Fighting;
                ShowFightingAnim();
                // Records the window from GameTime: at time 100 with a burn of 8 it spans 100 to
                // 108.
                SetWorkingTime(GetBurningTime());
                PlayFightingSound();
                await Wait(GetBurningTime(), Token);
                blight.CystBurned(villager);
                CleanUpAfterFighting();
            }
            catch (OperationCanceledException)
            {
                CleanUpAfterFighting();
                throw;
            }
        }

        private float GetBurningTime()
        {
            return EffectsService.GetCystBurningTime(post.model.timePerCyst);
        }

        private void PlayFightingSound()
        {
            SoundsManager.Play3DLoopedSoundEffect(Sounds.FlamethrowerLoop, villager.Position, ShouldStopFightingLoop);
        }

        /// <summary>
        /// The looped sound ends once the villager is gone or destroyed, or the phase leaves
        /// Fighting, which ExecuteFight does by resetting it to None.
        /// </summary>
        private bool ShouldStopFightingLoop()
        {
            return (villager == null || villager.Destroyed || Fighting != FightingPhase.Fighting);
        }

        private void ShowFightingAnim()
        {
            View.Show(post.model.animFightFlag, true);
        }

        private void CleanUpAfterFighting()
        {
            View.Show(post.model.animFightFlag, false);
        }

        private void SetWorkingTime(float duration)
        {
            state.workStartTime = GameTime;
            state.workEndTime = GameTime + duration;
        }

        /// <summary>
        /// A none good means nothing to fetch. The steps have no catch here, so their cancellation
        /// passes straight up.
        /// </summary>
        async private UniTaskVoid ExecuteDelivery(Good good)
        {
            if (good.IsNone())
                return;

            await CollectRequiredGoods(good);
            await DeliverToBlightPost(good);
        }

        /// <summary>
        /// On a fresh start the good is locked in storage, then the fighter walks to the nearest
        /// storage; on cancel the lock is released.
        /// </summary>
        async private UniTask CollectRequiredGoods(Good good)
        {
            if (Delivery > DeliveryPhase.GoingToStorage)
                return;

            this.Log($"{this} is going to storage for {good} to produce in {post}");

            try
            {
                if (Delivery == DeliveryPhase.None)
                    LockGood(good);

                Delivery = DeliveryPhase.GoingToStorage;
                await GoToNearestStorage(Token);
                this.Log($"{this} obtained {good} for  {post}");
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked going to storage for {good} to produce in {post}");
                ReleaseGood();
                throw;
            }
        }

        /// <summary>
        /// Takes the locked good into hand unless it is already carried from a resumed GoingToPost
        /// phase. On arrival it goes into the post's ingredient storage; on cancel it is stored
        /// back in the general storage and dropped from hand.
        /// </summary>
        async private UniTask DeliverToBlightPost(Good good)
        {
            this.Log($"{this} is going to {post} with {good}");

            try
            {
                if (Delivery < DeliveryPhase.GoingToPost)
                    SetCarriedGood(GetStorage().Take(Id));

                Delivery = DeliveryPhase.GoingToPost;
                await GoTo(post, Token);
                post.state.ingredientsStorage.Add(good);
                DisposeCarriedGood();
                Delivery = DeliveryPhase.None;
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked while going to {post} with {good}");
                GetStorage().Store(good);
                DisposeCarriedGood();
                throw;
            }
        }

        /// <summary>
        /// Asks the post what it needs most, limited to what this fighter can carry; a none good
        /// means nothing is needed.
        /// </summary>
        private Good GetBestGoodToObtain()
        {
            return post.GetBestGoodToObtain(GetMaxCapacity()).good;
        }

        /// <summary>
        /// Any cancel on the way or during production is reported to the post through
        /// ProductionBreaked.
        /// </summary>
        async private UniTaskVoid ExecuteProducingGoods(BlightPostProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production, $"{this} has invalid production state");
            }

            this.Log($"{this} is going to {post} in order to produce {production}");

            try
            {
                await GoToBlightPost(production);
                await Produce(production);
            }
            catch (OperationCanceledException)
            {
                post.ProductionBreaked(production);
                throw;
            }
        }

        /// <summary>
        /// Ingredients leave the post's storage at the start of a fresh run; a resumed run skips
        /// this so they are not removed twice.
        /// </summary>
        async private UniTask GoToBlightPost(BlightPostProductionState production)
        {
            if (Producing > ProducingPhase.GoingToPost)
                return;

            try
            {
                if (Producing == ProducingPhase.None)
                {
                    if (DebugModes.Assertions)
                    {
                        Assert.IsTrue(post.CanStartProduction(), "Can't start any production!");
                    }

                    post.state.ingredientsStorage.Remove(production.ingredients);
                }

                Producing = ProducingPhase.GoingToPost;
                await GoTo(post, Token);
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked going to the {post}");
                throw;
            }
        }

        /// <summary>
        /// Starts production at most once, goes inside with the production's finish check and the
        /// token, then finishes the production and clears the phase.
        /// </summary>
        async private UniTask Produce(BlightPostProductionState production)
        {
            this.Log($"{this} starting to produce in {post}");

            try
            {
                PrepareForProduce(production);
                this.Log($"{this} will produce for {post.GetProductionTime(production)} sec");
                await GoInside(post, production.IsProductionFinished, Token);
                post.FinishProduction(production);
                Producing = ProducingPhase.None;
                this.Log($"{this} finished {production} at {post}");
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked {production} at {post}");
                throw;
            }
        }

        /// <summary>
        /// A resumed Producing phase must not start the same production again.
        /// </summary>
        private void PrepareForProduce(BlightPostProductionState production)
        {
            if (Producing >= ProducingPhase.Producing)
                return;

            post.StartProduction(production);
            Producing = ProducingPhase.Producing;
        }

        /// <summary>
        /// A fighter may not rest while the conditions for fighting hold.
        /// </summary>
        public override bool CanRest()
        {
            return !ShouldFight();
        }

        protected override bool IsIdle()
        {
            return Delivery == DeliveryPhase.None && Producing == ProducingPhase.None && Fighting == FightingPhase.None;
        }

        /// <summary>
        /// Stops the running action and clears the saved post id so a later save holds no post.
        /// </summary>
        public void ReactToRemovedWorkplace()
        {
            StopCurrentAction();
            Release();
            state.post = 0;
        }

        /// <summary>
        /// Resets all three phases so the role counts as idle again.
        /// </summary>
        public override void OnActionCancelled()
        {
            Delivery = DeliveryPhase.None;
            Producing = ProducingPhase.None;
            Fighting = FightingPhase.None;
        }

        /// <summary>
        /// Cancels the running action before leaving the post, then drops the cyst subscription and
        /// the state registration.
        /// </summary>
        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeavePost();
            routine.Dispose();
            StateService.Unregister(state);
        }

        private void LeavePost()
        {
            // The post can be null here, so the call is guarded.
            post?.Leave(villager);
            state.post = 0;
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }

        /// <summary>
        /// Only fighting is stopped; delivery and production carry on.
        /// </summary>
        private void OnCystsDeactivation()
        {
            if (Fighting > FightingPhase.None)
                StopCurrentAction();
        }
    }
}
