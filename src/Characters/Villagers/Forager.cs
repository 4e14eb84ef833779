/*
 * Runs a villager's work for one camp as resumable async chains. A gathering run walks to a
 * natural resource, waits there until the camp's production finishes, then carries the product
 * back. A storing run reserves goods in the camp's production storage, fetches them and carries
 * them to the nearest storage. Progress lives in ForagerState as two phase values, and each step
 * checks its phase first, so Restore can restart a chain after loading and skip finished steps.
 * ForagerResourceFinder picks the resource for a fresh run, and on cancellation each step undoes
 * its own effects and rethrows so the enclosing steps undo theirs.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
  public class Forager : Role
  {
    /// <summary>
    /// Order matters because the steps compare phases with &lt; and &gt;. None, GoingToResource,
    /// Gathering and ReturningToCamp mark how far a run got, so reordering members changes which
    /// steps a resumed run skips.
    /// </summary>
    public enum GatheringPhase { None, Idle = None, GoingToResource, Gathering, ReturningToCamp, }
    public enum StoringPhase { None, Idle = None, GoingToCamp, ReturningToStorage, }

    ForagerState state;
    Camp camp;
    ForagerResourceFinder finder;

    protected override ActorRoleState State => state;

    public GatheringPhase Gathering
    {
      get => state.gatheringPhase;
      private set => state.gatheringPhase = value;
    }

    public StoringPhase Storing
    {
      get => state.storingPhase;
      private set => state.storingPhase = value;
    }

    public Forager(Villager villager, string profession, int campId, int workplaceIndex) : base(villager)
    {
      state = new ForagerState(villager.Id, profession);
      finder = new ForagerResourceFinder(this);
      JoinCamp(BuildingsService.GetCamp(campId), workplaceIndex);
      StateService.Register(state);
    }

    /// <summary>
    /// Used for a loaded forager. It keeps the saved state and neither joins the camp nor registers
    /// the state, and camp stays null until Restore looks it up by state.camp.
    /// </summary>
    public Forager(Villager villager, ForagerState state) : base(villager)
    {
      this.state = state;
      finder = new ForagerResourceFinder(this);
    }

    void JoinCamp(Camp camp, int workplaceIndex)
    {
      this.camp = camp;
      state.camp = camp.Id;
      camp.Join(workplaceIndex, villager);
    }

    /// <summary>
    /// Starts at most one chain per call, by priority: an unload the camp requires, then a new
    /// production, then an unload that is merely possible. If none applies, the forager stays idle.
    /// </summary>
    public override void LookForNewTask()
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(IsIdle());

      if (camp.ShouldBeUnloaded())
      {
        ExecuteStoring()
          .Forget();
        return;
      }

      if (camp.CanStartProduction())
      {
        ExecuteGathering(camp.CreateNewProduction(Id))
          .Forget();
        return;
      }

      if (camp.CanBeUnloaded())
      {
        ExecuteStoring()
          .Forget();
        return;
      }
    }

    /// <summary>
    /// Resumes after loading; the assertion expects at most one phase under way. The chain for a
    /// non-None phase restarts and skips the steps its phase marks as done, e.g. a saved Gathering
    /// phase skips the walk but keeps waiting on the same production.
    /// </summary>
    public override void Restore()
    {
      if (DebugModes.Assertions)
        Assert.IsFalse(Gathering > 0 && Storing > 0);

      base.Restore();

      camp = BuildingsService.GetCamp(state.camp);

      if (Gathering > 0)
      {
        ExecuteGathering(camp.GetProductionFor(Id))
          .Forget();
      }

      if (Storing > 0)
      {
        ExecuteStoring().Forget();
      }
    }

    // Gathering phase

    async UniTaskVoid ExecuteGathering(CampProductionState production)
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} is going to {camp} in order to produce {production}");

      // Once the phase is ReturningToCamp, GetResource returns null and GoAndGather returns at
      // once, so a resumed run goes straight to delivery.
      await GoAndGather(production, GetResource(production));
      await DeliverToCamp(production);
    }

    /// <summary>
    /// Holds a worker slot on the resource across both the walk and the gathering. A cancel in
    /// either step tells the camp the production broke, frees the slot and rethrows, so
    /// ExecuteGathering never reaches delivery.
    /// </summary>
    async UniTask GoAndGather(CampProductionState production, NaturalResource resource)
    {
      if (Gathering > GatheringPhase.Gathering)
        return;

      if (DebugModes.DeepLogs)
        this.Log($"{this} starting to produce in {camp} by going to {resource}");

      try
      {
        PrepareToGoAndGather(resource);

        await GoToResource(resource);
        await Gather(production, resource);

        CleanUpAfterGoAndGather(resource);
      }
      catch (System.OperationCanceledException)
      {
        this.Log($"{this} breaked {production} at {camp}");
        camp.ProductionBreaked(production);
        
        CleanUpAfterGoAndGather(resource);
        
        throw;
      }
    }

    /// <summary>
    /// The cancel path runs the same cleanup as success: the carried good is discarded,
    /// FinishProduction is called, and the phase goes back to None.
    /// </summary>
    async UniTask DeliverToCamp(CampProductionState production)
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} finished {production} and will go to {camp} with {production.refGood.name}");

      try
      {
        PrepareForDeliverToCamp(production);

        await GoTo(camp, Token);

        CleanUpAfterDeliverToCamp(production);
      }
      catch (System.OperationCanceledException)
      {
        if (DebugModes.DeepLogs)
          this.Log($"{this} breaked going to the {camp} and will throw away {CarriedGood}");

        CleanUpAfterDeliverToCamp(production);
        throw;
      }
    }

    /// <summary>
    /// The target field is saved before walking, so a run resumed from GoingToResource or Gathering
    /// finds the same resource through GetResource.
    /// </summary>
    async UniTask GoToResource(NaturalResource resource)
    {
      if (Gathering > GatheringPhase.GoingToResource)
        return;

      Gathering = GatheringPhase.GoingToResource;
      state.targetResource = resource.Field;

      await GoTo(resource.GetHookFor(AnimHookType.Gathering), Token);
    }

    async UniTask Gather(CampProductionState production, NaturalResource resource)
    {
      if (Gathering > GatheringPhase.Gathering)
        return;

      try
      {
        PrepareToGathering(production, resource);

        await WaitUntil(production.IsProductionFinished, Token);

        resource.Gather();
        camp.GatheringCompleted(production);

        CleanUpAfterGathering(resource);
      }
      catch (System.OperationCanceledException)
      {
        resource.BreakGathering();

        CleanUpAfterGathering(resource);
        throw;
      }
    }

    void PrepareToGoAndGather(NaturalResource resource)
    {
      if (Gathering > GatheringPhase.None)
        return;

      resource.AddWorker(Id);
    }

    /// <summary>
    /// StartProduction runs only while the phase is below Gathering, so a resumed run keeps its
    /// existing production instead of starting a new one. The resource visuals and the animation
    /// are shown on every entry, resume included.
    /// </summary>
    void PrepareToGathering(CampProductionState production, NaturalResource resource)
    {
      if (Gathering < GatheringPhase.Gathering)
      {
        camp.StartProduction(production, resource.Model);
        Gathering = GatheringPhase.Gathering;
      }

      resource.ShowGathering();
      View.Show(resource.GetAnimFlag());
    }

    /// <summary>
    /// Sets the carried good, the main product multiplied by the production multiplier, only on
    /// first entry to ReturningToCamp; a resumed delivery skips this.
    /// </summary>
    void PrepareForDeliverToCamp(CampProductionState production)
    {
      if (Gathering >= GatheringPhase.ReturningToCamp)
        return;

      Gathering = GatheringPhase.ReturningToCamp;
      SetCarriedGood(production.mainProduct * production.multiplier);
    }

    void CleanUpAfterGathering(NaturalResource resource)
    {
      View.Show(resource.GetAnimFlag(), false);
    }

    void CleanUpAfterDeliverToCamp(CampProductionState production)
    {
      DisposeCarriedGood();
      camp.FinishProduction(production);
      Gathering = GatheringPhase.None;
    }

    void CleanUpAfterGoAndGather(NaturalResource resource)
    {
      resource.RemoveWorker(Id);
    }

    NaturalResource GetResource(CampProductionState production)
    {
      if (Gathering > GatheringPhase.Gathering)
        return null;

      if (DebugModes.Assertions)
        Assert.IsTrue(Gathering == GatheringPhase.None || state.targetResource != Vector2Int.zero);

      if (Gathering > GatheringPhase.None)
        return ResourcesService.GetNaturalResource(state.targetResource);

      return finder.GetResourceToStart(camp.GetRecipeModel(production), camp);
    }

    // Storing phase

    async UniTaskVoid ExecuteStoring()
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} is going to deliver goods from {camp} to storage");

      // Reserves goods under this forager's Id before walking. On resume the storing phase is past
      // None, so LockGoodInCamp does not reserve again.
      LockGoodInCamp();
      await CollectGoodsFromCamp();
      await StoreCollectedGood();
    }

    async UniTask CollectGoodsFromCamp()
    {
      if (Storing > StoringPhase.GoingToCamp)
        return;

      try
      {
        Storing = StoringPhase.GoingToCamp;
        await GoTo(camp, Token);
      }
      catch (System.OperationCanceledException)
      {
        ReleaseGoodInCamp();
        throw;
      }
    }

    async UniTask StoreCollectedGood()
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} is going to storage with {CarriedGood}");

      await GoToStorage();
      StoreGoods();

      Storing = StoringPhase.None;
    }

    /// <summary>
    /// Takes the reserved goods out of the camp's storage only on first entry to
    /// ReturningToStorage, so a resumed trip does not take twice. If the walk to storage is
    /// cancelled, the carried goods are put back into the camp's production storage.
    /// </summary>
    async UniTask GoToStorage()
    {
      try
      {
        if (Storing < StoringPhase.ReturningToStorage)
          SetCarriedGood(camp.ProductionStorage.Take(Id));

        Storing = StoringPhase.ReturningToStorage;
        await GoToNearestStorage(Token);
      }
      catch (System.OperationCanceledException)
      {
        DisposeCarriedGoodTo(camp.ProductionStorage);
        throw;
      }
    }

    void StoreGoods()
    {
      StoreWithSound(CarriedGood);
      DisposeCarriedGood();
    }

    void LockGoodInCamp()
    {
      if (Storing > StoringPhase.None)
        return;

      camp.ProductionStorage.Lock(Id, camp.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
    }

    void ReleaseGoodInCamp()
    {
      camp.ProductionStorage.Release(Id);
    }

    // Disposing

    public void ReactToRemovedCamp()
    {
      StopCurrentAction();
      Release();
      state.camp = 0;
    }

    public void ReactToDestroyedResource()
    {
      StopCurrentAction();
      Gathering = GatheringPhase.None;
    }

    /// <summary>
    /// Clears both phases and the target, which makes IsIdle true and satisfies GetResource's
    /// assertion on the next run.
    /// </summary>
    public override void OnActionCancelled()
    {
      Gathering = GatheringPhase.None;
      Storing = StoringPhase.None;
      state.targetResource = Vector2Int.zero;
    }

    public override void Dispose()
    {
      CancelCurrentAsyncAction();
      LeaveCamp();
      StateService.Unregister(state);
    }

    public void LeaveCamp()
    {
      camp.Leave(villager);
      state.camp = 0;
    }

    protected override bool IsIdle() => Gathering == GatheringPhase.None && Storing == StoringPhase.None;

    public override string GetState() => JSON.ToJson(state);
  }
}
