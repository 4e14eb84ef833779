/*
 * Base for an actor's behaviour role. It moves the actor with the AILerp agent, keeps it inside
 * buildings for a while, times waits against game time and handles the carried good and storage
 * locks. Movement goes from a building to a pose hook to a world position: a short random delay,
 * then set the destination, then wait until it is reached, then rotate in place to the hook's
 * facing. Timed waits share State.lastActionStart, so a wait entered again while that start is
 * still set continues from it. StopCurrentAction cancels the shared token source, swaps in a fresh
 * one and lets the subclass react through OnActionCancelled.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using Pathfinding;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Rendania.Characters
{
public abstract class ActorRole : Serviceable
{
    public int Id => actor.Id;

    private Actor actor;
    /// <summary>
    /// Token source shared by the role's async actions. It is replaced after each cancel, so work
    /// holding the old source sees the cancellation and new work starts with an uncancelled source.
    /// </summary>
    private CancellationTokenSource cancellationToken = new CancellationTokenSource();
    /// <summary>
    /// Frame of the latest hook rotation step. Only HookTo's debug assertion reads it, to catch two
    /// hook loops turning the same actor in one frame.
    /// </summary>
    private int lastFrameRotated;

    protected AILerp NavAgent => actor.navAgent;
    protected Transform Transform => actor.transform;
    protected Vector3 Position => Transform.position;
    protected CancellationTokenSource Token => cancellationToken;

    /// <summary>
    /// Stored on the actor's state object rather than in the role, and Restore reads it from there
    /// to redraw it.
    /// </summary>
    public Good CarriedGood
    {
        get => actor.ActorState.carriedGood;
        private set => actor.ActorState.carriedGood = value;
    }

    protected abstract ActorRoleState State { get; }
    protected abstract int GetMaxCapacity();
    protected abstract bool IsIdle();
    
    public abstract void LookForNewTask();
    public abstract void Dispose();
    public abstract void OnActionCancelled();
    protected abstract void ShowCarring(Good good);
    protected abstract void DisposeCarriedItem();


    protected ActorRole()
    {
    }

    public ActorRole(Actor actor)
    {
        this.actor = actor;
    }

    public virtual void Restore()
    {
        // Only the visual is rebuilt here, because the good itself is already held in the actor
        // state.
        if (!CarriedGood.IsNone())
            ShowCarring(CarriedGood);
    }

    public void Log(object obj) => actor.LogInfo(obj);

    /// <summary>
    /// The nearest storage is searched from the actor's current position.
    /// </summary>
    public async UniTask GoToNearestStorage(CancellationTokenSource tokenSource) =>
        await GoTo(BuildingsFinderService.FindNearestStorage(Position), tokenSource);

    public async UniTask GoTo(Building building, CancellationTokenSource tokenSource) =>
        await GoTo(building.Entrance, tokenSource);
    
    public async UniTask GoTo(Building building, AnimHookType hookType, CancellationTokenSource tokenSource) =>
        await GoTo(building.GetHookFor(hookType), tokenSource);

    public async UniTask GoTo(Pose hook, CancellationTokenSource tokenSource)
    {
        // Checked before any await so that an already cancelled source fails at once.
        // GetCanceledException raises GameStoppedException instead when the game is no longer
        // active.
        if (tokenSource.IsCancellationRequested)
            throw GetCanceledException();

        if (DebugModes.Assertions)
            Log($"{this} Will go to hook {hook.position}");

        // Position comes first and rotation second, so the hook's facing is applied only after the
        // agent reports arrival.
        await GoTo(hook.position, tokenSource);
        await HookTo(hook, tokenSource);
    }
    
    private async UniTask GoTo(Vector3 pos, CancellationTokenSource tokenSource)
    {
        // This delay goes through Wait, so it also records State.lastActionStart and then clears
        // it.
        await WaitforAvoidence(tokenSource);
        SetDestination(pos);
        await WaitUntil(HasReachedDestination, tokenSource);
    }

    // To avoid villagers to wiggle around because of the avoidance
    private UniTask WaitforAvoidence(CancellationTokenSource tokenSource) => Wait(
        UnityEngine.Random.Range(0f, 0.2f), tokenSource);

    private async UniTask HookTo(Pose hook, CancellationTokenSource tokenSource)
    {
        if (tokenSource.IsCancellationRequested)
            throw GetCanceledException();

        if (DebugModes.Assertions)
            Log($"{this} Will try to hook into {hook.position}");

        // Agent-driven rotation is turned off so the loop below can set the facing itself;
        // SetDestination turns it back on.
        SwitchRotation(false);

        // Turns at most hooksRotationSpeed degrees per second, one step per frame, until the actor
        // is within 1 degree of the hook. For example, at 360 deg/s and 60 fps each step is 6
        // degrees, so a 90 degree turn takes about 15 frames.
        do
        {
            await Yield(tokenSource);

            if (!IsGameActive)
                throw new GameStoppedException();

            // A missing or destroyed actor ends the hook quietly instead of throwing.
            if (actor == null || actor.Destroyed)
                return;

            if (DebugModes.Assertions)
                Assert.IsTrue(Time.frameCount > lastFrameRotated,
                    $"{this} is trying to hook into two hooks at once!");

            // The new rotation is written to the agent, while the loop condition reads the
            // transform's rotation.
            NavAgent.rotation = Quaternion.RotateTowards(Transform.rotation, hook.rotation,
                actor.hooksRotationSpeed * Time.deltaTime);
            lastFrameRotated = Time.frameCount;
        } while (Quaternion.Angle(Transform.rotation, hook.rotation) > 1f);
    }

    protected bool HasReachedDestination() => NavAgent.reachedDestination;

    public void SetDestination(Vector3 pos)
    {
        SwitchRotation(true);
        // Y is flattened to 0, so every destination lies on the ground plane; for example (5, 2,
        // 7) becomes (5, 0, 7).
        NavAgent.destination = new Vector3(pos.x, 0, pos.z);
    }

    private void SwitchRotation(bool enabled) => NavAgent.enableRotation = enabled;

    public async UniTask GoInside(Building building, float sec, CancellationTokenSource tokenSource)
    {
        // A start of 0 means no timed stay is running, and a nonzero start is kept. For example,
        // with start 100 and sec 5 the actor leaves once GameTime passes 105.
        if (State.lastActionStart == 0)
            State.lastActionStart = GameTime;

        await GoInside(
            building,
            () => GameTime > State.lastActionStart + sec,
            tokenSource
        );

        State.lastActionStart = 0;
    }

    public async UniTask GoInside(Building building, Func<bool> predicate, CancellationTokenSource tokenSource)
    {
        if (DebugModes.Assertions)
            Log($"{this} entered {building}");

        // The actor is hidden before it is counted, so it stays invisible for the whole stay.
        HideActor();
        
        // Only finished buildings are recorded as the actor's location, but the occupancy count
        // below rises either way.
        if (building.BuildingState.finished)
            SetInsideBuilding(building.Id);

        // Lowered again when the actor leaves normally, or on a cancellation while the game is
        // still active.
        building.BuildingState.villagersInside++;

        try
        {
            await WaitUntil(predicate, tokenSource);

            building.BuildingState.villagersInside--;
            SetInsideBuilding(0);
            ShowActor();

            if (DebugModes.Assertions)
                Log($"{this} left {building}");
        }
        catch (OperationCanceledException e)
        {
            // When the game has stopped, the building and actor state are left as they are and
            // GameStoppedException replaces the cancellation.
            if (!IsGameActive)
                throw new GameStoppedException();

            building.BuildingState.villagersInside--;
            SetInsideBuilding(0);
            ShowActor();
            throw;
        }
    }

    /// <summary>
    /// When the game is no longer active, cancellation becomes GameStoppedException, so callers can
    /// tell a stopped game from a cancelled task. Other cancellations are rethrown unchanged.
    /// </summary>
    protected async UniTask WaitUntil(Func<bool> predicate, CancellationTokenSource tokenSource)
    {
        try
        {
            await UniTask.WaitUntil(predicate, PlayerLoopTiming.Update, tokenSource.Token);
        }
        catch (OperationCanceledException e)
        {
            if (!IsGameActive)
                throw new GameStoppedException();
            
            throw;
        }
    }

    /// <summary>
    /// One-frame wait on the Update timing; HookTo uses it to take one rotation step per frame.
    /// </summary>
    protected UniTask Yield(CancellationTokenSource tokenSource)
    {
        try
        {
            return UniTask.Yield(PlayerLoopTiming.Update, tokenSource.Token);
        }
        catch (OperationCanceledException e)
        {
            if (!IsGameActive)
                throw new GameStoppedException();
            
            throw;
        }
    }

    /// <summary>
    /// Uses the same timing scheme as the timed GoInside. The start is recorded once and cleared
    /// only when the wait completes; after a cancel, StopCurrentAction does the clearing.
    /// </summary>
    public async UniTask Wait(float sec, CancellationTokenSource tokenSource)
    {
        if (State.lastActionStart == 0)
            State.lastActionStart = GameTime;

        try
        {
            await UniTask.WaitUntil(() => GameTime > State.lastActionStart + sec, PlayerLoopTiming.Update, tokenSource.Token);
            State.lastActionStart = 0;
        }
        catch (OperationCanceledException e)
        {
            if (!IsGameActive)
                throw new GameStoppedException();
            
            throw;
        }
    }
    
    /// <summary>
    /// Used for checks made before any await, where there is no OperationCanceledException yet to
    /// translate.
    /// </summary>
    private Exception GetCanceledException()
    {
        if (IsGameActive)
            return new OperationCanceledException();
        else
            return new GameStoppedException();
    }

    /// <summary>
    /// Does nothing while the role is idle, so an idle actor keeps its token source and its
    /// lastConfusion time.
    /// </summary>
    protected void CancelCurrentAsyncAction()
    {
        if (IsIdle())
            return;
        
        StopCurrentAction();
    }

    public void StopCurrentAction()
    {
        if (DebugModes.DeepLogs)
            Log($"{this} is forced to cancel its task!");

        // Cancel runs before the swap so that tasks awaiting the old source see it. lastConfusion
        // then records the time of the forced cancel in the actor state.
        cancellationToken.Cancel();
        cancellationToken = new CancellationTokenSource();
        State.lastActionStart = 0;
        actor.ActorState.lastConfusion = GameTime;
        OnActionCancelled();
    }

    /// <summary>
    /// Stops the actor by making its current position the destination.
    /// </summary>
    public void StopMoving() => NavAgent.destination = Position;

    protected void DisposeCarriedGoodToStorage()
    {
        // The good is stored first, because DisposeCarriedGood resets CarriedGood to None.
        GetStorage().Store(CarriedGood);
        DisposeCarriedGood();
    }

    protected void DisposeCarriedGoodTo(GoodsCollection collection)
    {
        collection.Add(CarriedGood);
        DisposeCarriedGood();
    }

    protected void DisposeCarriedGoodTo(BuildingStorage storage)
    {
        storage.Store(CarriedGood);
        DisposeCarriedGood();
    }

    protected Storage GetStorage() => StorageService.GetStorage();

    /// <summary>
    /// Locks are keyed by this actor's id, and ReleaseGood releases them by the same id.
    /// </summary>
    protected void LockGood(Good good) => GetStorage().Lock(Id, good);

    protected void LockGood(LockedGoodsCollection goods, Good good) => goods.Lock(Id, good);

    /// <summary>
    /// For example, with 12 in storage, capacity 8 and limit 5, the result is min(min(12, 8), 5) =
    /// 5.
    /// </summary>
    protected int GetMaxAmountOf(Good good, int limit) => Mathf.Min(GetMaxAmountOf(good), limit);

    /// <summary>
    /// Capped both by what the shared storage holds of this good and by what this role can carry.
    /// </summary>
    protected virtual int GetMaxAmountOf(Good good)
    {
        var total = GetStorage().GetAmount(good.name);
        return Mathf.Min(total, GetMaxCapacity());
    }

    protected void ReleaseGood() => GetStorage().Release(Id);

    protected void ReleaseGood(LockedGoodsCollection goods) => goods.Release(Id);

    protected void StoreWithSound(Good good)
    {
        GetStorage().Store(good);
        SoundsManager.Play3DSoundEffect(Sounds.GetStoringSoundFor(good), Position);
    }

    protected void StoreWithSound(Good good, BuildingStorage storage)
    {
        storage.Store(good);
        SoundsManager.Play3DSoundEffect(Sounds.GetStoringSoundFor(good), Position);
    }

    public void DisposeCarriedGood()
    {
        DisposeCarriedItem();
        ResetCarriedGood();
    }

    private void ResetCarriedGood() => CarriedGood = Good.None;

    /// <summary>
    /// Expects empty hands. With assertions on, picking up while already carrying something fails
    /// the assertion.
    /// </summary>
    public void SetCarriedGood(Good good)
    {
        if (DebugModes.Assertions)
            Assert.IsTrue(CarriedGood.IsNone(),
                $"{this} is trying to carry {good} but he already have {CarriedGood}!");
        
        CarriedGood = good;
        ShowCarring(CarriedGood);
    }

    protected void SwitchAnim(string anim, bool isOn) => actor.ActorView.Show(anim, isOn);

    protected void ShowActor() => actor.Show();

    protected void HideActor() => actor.Hide();

    protected void SetInsideBuilding(int id) => actor.ActorState.building = id;
}

/// <summary>
/// Saved data for one role. lastActionStart is the game time at which a timed wait began, and 0
/// means no wait is running.
/// </summary>
public abstract class ActorRoleState : IIdentifiable
{
    public int villagerId;
    public float lastActionStart;

    /// <summary>
    /// The identity used for IIdentifiable is the villager id.
    /// </summary>
    int IIdentifiable.Id => villagerId;

    protected ActorRoleState()
    {
    }

    protected ActorRoleState(int villagerId)
    {
        this.villagerId = villagerId;
    }
}
}
