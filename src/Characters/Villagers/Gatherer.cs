/*
 * Runs a villager's work for one gatherer hut as resumable async chains over resource deposits.
 * Gathering walks to a deposit, waits until the hut's production finishes and carries the product
 * back. Storing reserves goods in the hut's production storage, fetches them and takes them to the
 * nearest storage. The phases saved in GathererState tell each step whether it already ran, which
 * lets Restore restart a chain after loading. GathererResourceFinder chooses the deposit for a
 * fresh run, and cancellation makes each step undo its effects and rethrow to the step outside it.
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
  public class Gatherer : Role
  {
    /// <summary>
    /// Members are ordered by progress and compared with &lt; and &gt;. ReturningToHut is the last
    /// gathering step, so any phase above Gathering means only delivery remains.
    /// </summary>
    public enum GatheringPhase { None, Idle = None, GoingToResource, Gathering, ReturningToHut, }
    public enum StoringPhase { None, Idle = None, GoingToHut, ReturningToStorage, }

    GathererState state;
    GathererHut gathererHut;
    GathererResourceFinder finder;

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

    /// <summary>
    /// Used for a new hire. It builds fresh state and the finder, joins the hut at the given
    /// workplace slot, then registers the state with StateService.
    /// </summary>
    public Gatherer(Villager villager, string profession, int gathererHutId, int workplaceIndex) : base(villager)
    {
      state = new GathererState(villager.Id, profession);
      finder = new GathererResourceFinder(this);
      JoinGathererHut(BuildingsService.GetGathererHut(gathererHutId), workplaceIndex);
      StateService.Register(state);
    }

    public Gatherer(Villager villager, GathererState state) : base(villager)
    {
      this.state = state;
      finder = new GathererResourceFinder(this);
    }

    void JoinGathererHut(GathererHut gathererHut, int workplaceIndex)
    {
      this.gathererHut = gathererHut;
      state.gathererHut = gathererHut.Id;
      gathererHut.Join(workplaceIndex, villager);
    }

    public override void LookForNewTask()
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(IsIdle());

      // Priority order is a required unload first, then new production, then an optional unload.
      // Each chain is fire-and-forget, and when nothing matches, nothing starts.
      if (gathererHut.ShouldBeUnloaded())
      {
        ExecuteStoring()
          .Forget();
        return;
      }

      if (gathererHut.CanStartProduction())
      {
        ExecuteGathering(gathererHut.CreateNewProduction(Id))
          .Forget();
        return;
      }

      if (gathererHut.CanBeUnloaded())
      {
        ExecuteStoring()
          .Forget();
        return;
      }
    }

    public override void Restore()
    {
      if (DebugModes.Assertions)
        Assert.IsFalse(Gathering > 0 && Storing > 0);

      base.Restore();

      gathererHut = BuildingsService.GetGathererHut(state.gathererHut);

      if (Gathering > 0)
      {
        ExecuteGathering(gathererHut.GetProductionFor(Id))
          .Forget();
      }

      if (Storing > 0)
      {
        ExecuteStoring().Forget();
      }
    }

    // Gathering phase

    async UniTaskVoid ExecuteGathering(GathererHutProductionState production)
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} is going to {gathererHut} in order to produce {production}");

      await GoAndGather(production, GetResource(production));
      await DeliverToGathererHut(production);
    }

    async UniTask GoAndGather(GathererHutProductionState production, ResourceDeposit deposit)
    {
      if (Gathering > GatheringPhase.Gathering)
        return;

      if (DebugModes.DeepLogs)
        this.Log($"{this} starting to produce in {gathererHut} by going to {deposit}");

      try
      {
        PrepareToGoAndGather(deposit);

        await GoToResource(deposit);
        await Gather(production, deposit);

        CleanUpAfterGoAndGather(deposit);
      }
      catch (System.OperationCanceledException)
      {
        if (DebugModes.DeepLogs)
          this.Log($"{this} breaked {production} at {gathererHut}");
        gathererHut.ProductionBreaked(production);
        
        CleanUpAfterGoAndGather(deposit);
        
        throw;
      }
    }

    async UniTask DeliverToGathererHut(GathererHutProductionState production)
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} finished {production} and will go to {gathererHut} with {CarriedGood}");

      try
      {
        PrepareForDeliverToGathererHut(production);

        await GoTo(gathererHut, Token);

        CleanUpAfterDeliverToGathererHut(production);
      }
      catch (System.OperationCanceledException)
      {
        if (DebugModes.DeepLogs)
          this.Log($"{this} breaked going to the {gathererHut} and will throw away {CarriedGood}");

        CleanUpAfterDeliverToGathererHut(production);
        throw;
      }
    }

    /// <summary>
    /// Saves the deposit's field before walking; GetResource uses it to find the same deposit when
    /// a run resumes in GoingToResource or Gathering.
    /// </summary>
    async UniTask GoToResource(ResourceDeposit deposit)
    {
      if (Gathering > GatheringPhase.GoingToResource)
        return;

      Gathering = GatheringPhase.GoingToResource;
      state.targetResource = deposit.Field;

      await GoTo(deposit.GetHookFor(AnimHookType.Gathering), Token);
    }

    /// <summary>
    /// Waits at the deposit for the hut's production to finish, then takes from the deposit and
    /// reports completion to the hut. A cancel while waiting calls BreakGathering and hides the
    /// gathering animation before rethrowing.
    /// </summary>
    async UniTask Gather(GathererHutProductionState production, ResourceDeposit deposit)
    {
      if (Gathering > GatheringPhase.Gathering)
        return;

      try
      {
        PrepareToGathering(production, deposit);

        await WaitUntil(production.IsProductionFinished, Token);

        deposit.Gather();

        gathererHut.GatheringCompleted(production);

        CleanUpAfterGathering(deposit);
      }
      catch (System.OperationCanceledException)
      {
        deposit.BreakGathering();

        CleanUpAfterGathering(deposit);
        throw;
      }
    }

    /// <summary>
    /// Adds the worker only when the run is fresh; a resumed run with a phase above None skips it.
    /// CleanUpAfterGoAndGather removes the worker on both success and cancel.
    /// </summary>
    void PrepareToGoAndGather(ResourceDeposit deposit)
    {
      if (Gathering > GatheringPhase.None)
        return;

      deposit.AddWorker(Id);
    }

    void PrepareToGathering(GathererHutProductionState production, ResourceDeposit deposit)
    {
      if (Gathering < GatheringPhase.Gathering)
      {
        gathererHut.StartProduction(production, deposit.Model);
        Gathering = GatheringPhase.Gathering;
      }

      deposit.ShowGathering();

      View.Show(deposit.GetAnimFlag());
    }

    void PrepareForDeliverToGathererHut(GathererHutProductionState production)
    {
      if (Gathering >= GatheringPhase.ReturningToHut)
        return;

      Gathering = GatheringPhase.ReturningToHut;
      SetCarriedGood(production.mainProduct * production.multiplier);
    }

    void CleanUpAfterGathering(ResourceDeposit deposit)
    {
      View.Show(deposit.GetAnimFlag(), false);
    }

    /// <summary>
    /// Shared by the success and cancel paths of DeliverToGathererHut, so a cancelled delivery also
    /// discards the carried good and finishes the production.
    /// </summary>
    void CleanUpAfterDeliverToGathererHut(GathererHutProductionState production)
    {
      DisposeCarriedGood();
      gathererHut.FinishProduction(production);
      Gathering = GatheringPhase.None;
    }

    void CleanUpAfterGoAndGather(ResourceDeposit deposit)
    {
      deposit.RemoveWorker(Id);
    }

    /// <summary>
    /// Returns null once the phase is ReturningToHut, since GoAndGather then skips. Returns the
    /// saved deposit while a run is under way, and otherwise a fresh choice from the finder.
    /// </summary>
    ResourceDeposit GetResource(GathererHutProductionState production)
    {
      if (Gathering > GatheringPhase.Gathering)
        return null;
      
      if (DebugModes.Assertions)
        Assert.IsTrue(Gathering == GatheringPhase.None || state.targetResource != Vector2Int.zero);

      if (Gathering > GatheringPhase.None)
        return DepositsService.GetDeposit(state.targetResource);

      return finder.GetResourceToStart(gathererHut.GetRecipeModel(production), gathererHut);
    }

    // Storing phase

    async UniTaskVoid ExecuteStoring()
    {
      if (DebugModes.DeepLogs)
        this.Log($"{this} is going to deliver goods from {gathererHut} to storage");

      LockGoodInHut();
      await CollectGoodsFromGathererHut();
      await StoreCollectedGood();
    }

    /// <summary>
    /// If cancelled on the way to the hut, the reservation made by LockGoodInHut is released, since
    /// nothing was taken yet.
    /// </summary>
    async UniTask CollectGoodsFromGathererHut()
    {
      if (Storing > StoringPhase.GoingToHut)
        return;

      try
      {
        Storing = StoringPhase.GoingToHut;
        await GoTo(gathererHut, Token);
      }
      catch (System.OperationCanceledException)
      {
        ReleaseGoodInHut();
        throw;
      }
    }

    async UniTask StoreCollectedGood()
    {
      await GoToStorage();
      StoreGoods();

      Storing = StoringPhase.None;
    }

    /// <summary>
    /// Take runs only on first entry to ReturningToStorage, so a resumed trip does not take twice.
    /// A cancelled walk puts the carried goods back into the hut's production storage.
    /// </summary>
    async UniTask GoToStorage()
    {
      try
      {
        if (Storing < StoringPhase.ReturningToStorage)
          SetCarriedGood(gathererHut.ProductionStorage.Take(Id));

        if (DebugModes.DeepLogs)
          this.Log($"{this} is going to storage with {CarriedGood}");
        
        Storing = StoringPhase.ReturningToStorage;
        await GoToNearestStorage(Token);
      }
      catch (System.OperationCanceledException)
      {
        DisposeCarriedGoodTo(gathererHut.ProductionStorage);
        throw;
      }
    }

    void StoreGoods()
    {
      StoreWithSound(CarriedGood);
      DisposeCarriedGood();
    }

    /// <summary>
    /// Reserves the first stored good, limited by this gatherer's carrying capacity, under its Id;
    /// Take and Release later refer to the same Id. Skipped on resume once storing has begun.
    /// </summary>
    void LockGoodInHut()
    {
      if (Storing > StoringPhase.None)
        return;

      gathererHut.ProductionStorage.Lock(Id,
        gathererHut.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
    }

    void ReleaseGoodInHut()
    {
      gathererHut.ProductionStorage.Release(Id);
    }

    // Disposing

    public void ReactToRemovedGathererHut()
    {
      // Stops the running chain, then calls Release and clears the hut id so the saved state names
      // no hut.
      StopCurrentAction();
      Release();
      state.gathererHut = 0;
    }

    public void ReactToDestroyedResource()
    {
      StopCurrentAction();
      Gathering = GatheringPhase.None;
    }

    public override void OnActionCancelled()
    {
      Gathering = GatheringPhase.None;
      Storing = StoringPhase.None;
      state.targetResource = Vector2Int.zero;
    }

    /// <summary>
    /// Cancels the running chain before leaving the hut and unregistering the state.
    /// </summary>
    public override void Dispose()
    {
      CancelCurrentAsyncAction();
      LeaveGathererHut();
      StateService.Unregister(state);
    }

    public void LeaveGathererHut()
    {
      gathererHut.Leave(villager);
      state.gathererHut = 0;
    }

    protected override bool IsIdle() => Gathering == GatheringPhase.None && Storing == StoringPhase.None;

    public override string GetState() => JSON.ToJson(state);
  }
}
