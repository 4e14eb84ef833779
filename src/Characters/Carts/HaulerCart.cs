/*
 * A hauler role tied to a Storage building runs one job at a time. A delivery job locks a good in
 * a nearby ingredients storage, fetches it and drops it at the building that asked for it. A
 * storing job locks goods in a production building's output, fetches them and stores them at the
 * nearest storage. Progress lives in HaulerCartState as two ordered phase enums, so Restore can
 * resume a saved job and skip finished steps. While a job runs, it watches its target buildings
 * for removal, sleep or moves, and cancelled steps hand their locked or carried goods back.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.MapObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Carts {
  public class HaulerCart : CartRole {
    /// <summary>
    /// Saved state; the Delivery and Storing properties read and write their phases here.
    /// </summary>
    private HaulerCartState state;
    /// <summary>
    /// Home storage, whose range decides which buildings this hauler serves. It is set in
    /// JoinBuilding or looked up again in Restore.
    /// </summary>
    private Storage storage;

    protected override ActorRoleState State => state;

    public DeliveryPhase Delivery {
      get => state.deliveryPhase;
      private set => state.deliveryPhase = value;
    }

    public StoringPhase Storing {
      get => state.storingPhase;
      private set => state.storingPhase = value;
    }

    /// <summary>
    /// Subscriptions made by WatchForBuildingRemoval; they are disposed and cleared when a job ends
    /// or is interrupted.
    /// </summary>
    private List<IDisposable> interruptionEvents = new List<IDisposable>();
    /// <summary>
    /// Lists reused across searches; each search clears them first.
    /// </summary>
    private List<BuildingIngredientsStorage> storagesCache = new List<BuildingIngredientsStorage>();
    private List<ProductionBuilding> productionBuildingsCache = new List<ProductionBuilding>();

    /// <summary>
    /// A new hauler must join a Storage building. Its state is keyed by the cart's Id and
    /// registered as a new entry.
    /// </summary>
    public HaulerCart( Cart cart, ProductionBuilding building ) : base( cart ) {
      Assert.IsNotNull( building );
      state = new HaulerCartState( cart.Id );

      JoinBuilding( building );
      StateService.Register( state );
    }

    /// <summary>
    /// Load path: storage stays null here and is looked up in Restore.
    /// </summary>
    public HaulerCart( Cart cart, HaulerCartState state ) : base( cart ) {
      this.state = state;
    }

    private void JoinBuilding( ProductionBuilding building ) {
      Assert.IsNotNull( building );
      Assert.IsTrue( building is Storage, $"{building} can't have Hauler Cart!" );

      storage = building as Storage;
      state.workplaceId = building.Id;
      building.AddCart( Id );
    }

    /// <summary>
    /// Delivery comes first: the nearest in-range ingredients storage with a current request wins.
    /// Otherwise the hauler looks for output to unload, first requiring at least one good at full
    /// capacity and then accepting any amount.
    /// </summary>
    public override void LookForNewTask() {
      if ( DebugModes.Assertions ) {
        Assert.IsNotNull( storage );
        Assert.IsTrue( state.workplaceId > 0 );
      }

      var goodRequest = GetBestGoodToObtain();
      if ( !goodRequest.IsNone() ) {
        ExecuteDelivery( goodRequest );
        return;
      }

      // Example: with capacity 3, a building holding 2 planks fails this pass but passes the
      // second pass with minGoods 0.
      var building = GetBuildingToUnload( GetMaxCapacity() );
      if ( building == null ) // There are no productions that need to be unloaded - We can take smaller chunks to be more responsive to player build order
        building = GetBuildingToUnload( 0 );

      if ( building != null ) {
        ExecuteStoringGoods( building ).Forget();
        return;
      }

      // Nothing to do, let's wait for future tasks
    }

    /// <summary>
    /// Both phases are checked. A job saved midway resumes, and its steps compare phases to skip
    /// work already done.
    /// </summary>
    public override void Restore() {
      base.Restore();
      storage = BuildingsService.GetStorage( state.workplaceId );

      if ( Delivery > DeliveryPhase.None )
        ExecuteDelivery( RestoreDeliveryGood() );
      if ( Storing > StoringPhase.None )
        ExecuteStoringGoods( GetTargetProductionBuilding() ).Forget();
    }

    /// <summary>
    /// Past GoingToStorage, the good is already carried, so it is rebuilt from CarriedGood. Before
    /// that, it is read back from what this cart locked in the source storage.
    /// </summary>
    private GoodRequest RestoreDeliveryGood() {
      if ( Delivery > DeliveryPhase.GoingToStorage ) {
        return new GoodRequest( CarriedGood.name, CarriedGood.amount, state.targetStorage, state.servedBuilding );
      } else {
        return new GoodRequest( GetTargetStorage().Goods.PeekLockedGood( Id ), state.targetStorage, state.servedBuilding );
      }
    }

    /// <summary>
    /// SetAsDelivering records the served building only for a fresh job. The async delivery then
    /// runs without being awaited.
    /// </summary>
    private void ExecuteDelivery( GoodRequest goodRequest ) {
      SetAsDelivering( goodRequest.toId );
      StartDelivery( goodRequest ).Forget();
    }

    /// <summary>
    /// targetStorage must be set before the watchers start, because GetTargetStorageOwner reads it.
    /// The finally block disposes the watchers whether the job completes, fails or is cancelled.
    /// </summary>
    public async UniTaskVoid StartDelivery( GoodRequest goodRequest ) {
      if ( DebugModes.DeepLogs )
        this.Log( $"{this} starting delivery task to bring {goodRequest.good} to {GetTargetBuilding()}" );

      try {
        state.targetStorage = goodRequest.fromId;
        WatchForBuildingRemoval( GetTargetBuilding() );
        WatchForBuildingRemoval( GetTargetStorageOwner() );
        await CollectRequiredGoods( goodRequest.good );
        await DeliverToBuilding( goodRequest.good );
      } finally {
        StopWatchingForBuildingRemoval();
      }
    }

    /// <summary>
    /// Skipped once the good has been picked up. The lock is taken only from None, so a resumed
    /// GoingToStorage trip keeps its existing lock.
    /// </summary>
    private async UniTask CollectRequiredGoods( Good good ) {
      if ( Delivery > DeliveryPhase.GoingToStorage )
        return;

      if ( DebugModes.DeepLogs )
        this.Log( $"{this} is going to storage for {good} to produce in {GetTargetBuilding()}" );

      try {
        if ( Delivery == DeliveryPhase.None )
          GetTargetStorage().Lock( Id, good );
        Delivery = DeliveryPhase.GoingToStorage;

        await GoTo( GetTargetStorageOwner(), Token );

        if ( DebugModes.DeepLogs )
          this.Log( $"{this} obtained {good} for  {GetTargetBuilding()}" );
      } catch ( OperationCanceledException ) {
        if ( DebugModes.DeepLogs )
          this.Log( $"{this} breaked going to storage for {good} to produce in {GetTargetBuilding()}" );

        // On cancel, the lock is released on the source storage, or on the main storage if the
        // source is gone. The exception is rethrown so StartDelivery stops before
        // DeliverToBuilding.
        GetStorageToReleaseGoods().SafeRelease( Id );
        throw;
      }
    }

    private async UniTask DeliverToBuilding( Good good ) {
      if ( DebugModes.DeepLogs )
        this.Log( $"{this} is going to {GetTargetBuilding()} with {good}" );

      try {
        // Goods are taken from the source only once; a resumed GoingToServedBuilding trip already
        // carries them.
        if ( Delivery < DeliveryPhase.GoingToServedBuilding )
          SetCarriedGood( GetTargetStorage().Take( Id ) );

        Delivery = DeliveryPhase.GoingToServedBuilding;
        await GoTo( GetTargetBuilding(), Token );

        // Delivery returns to None only after the good is added, which makes the role idle again.
        GetTargetIngredientsStorage().Add( good );
        DisposeCarriedGood();

        Delivery = DeliveryPhase.None;
      } catch ( OperationCanceledException ) {
        if ( DebugModes.DeepLogs )
          this.Log( $"{this} breaked while going to {GetTargetBuilding()} with {good}" );

        // A cancelled trip puts the carried good back into the source storage, or into the main
        // storage if the source was removed.
        GetStorageToReleaseGoods().Store( good );
        DisposeCarriedGood();
        throw;
      }
    }

    private void SetAsDelivering( int id ) {
      if ( Delivery > DeliveryPhase.None )
        return;

      state.servedBuilding = id;
      Delivery = DeliveryPhase.None;
    }

    /// <summary>
    /// servedBuilding is set before it is watched. The watchers are stopped both after success and
    /// on cancellation.
    /// </summary>
    private async UniTaskVoid ExecuteStoringGoods( ProductionBuilding served ) {
      if ( DebugModes.DeepLogs )
        this.Log( $"{this} is going to deliver goods from {served} to storage" );

      try {
        state.servedBuilding = served.Id;
        WatchForBuildingRemoval( served );
        await GoForGoods( served );
        await StoreCollectedGood( served );
        Storing = StoringPhase.None;
        StopWatchingForBuildingRemoval();
      } catch ( OperationCanceledException ) {
        StopWatchingForBuildingRemoval();
        throw;
      }
    }

    /// <summary>
    /// Skipped once the goods are carried (ReturningToStorage). The lock is made only from None,
    /// and on cancel this cart's lock on the production output is released.
    /// </summary>
    private async UniTask GoForGoods( ProductionBuilding served ) {
      if ( Storing > StoringPhase.GoingToServedBuilding )
        return;

      try {
        if ( Storing < StoringPhase.GoingToServedBuilding )
          LockGood( served );
        Storing = StoringPhase.GoingToServedBuilding;

        await GoTo( served, Token );
      } catch ( OperationCanceledException ) {
        served.ProductionStorage.Release( Id );
        throw;
      }
    }

    /// <summary>
    /// Locks the first stored good, up to full capacity, in the served building's output for this
    /// cart.
    /// </summary>
    private void LockGood( ProductionBuilding served ) {
      served.ProductionStorage.Lock( Id, served.ProductionStorage.GetFirstStoredGood( GetMaxCapacity() ) );
    }

    private async UniTask StoreCollectedGood( ProductionBuilding served ) {
      await GoToStorage( served );
      StoreGoods();
    }

    /// <summary>
    /// The locked goods are taken only if they were not already carried from a saved
    /// ReturningToStorage phase. On cancel, the carried good goes back to the production storage.
    /// </summary>
    private async UniTask GoToStorage( ProductionBuilding served ) {
      try {
        if ( Storing < StoringPhase.ReturningToStorage )
          SetCarriedGood( served.ProductionStorage.Take( Id ) );
        if ( DebugModes.DeepLogs )
          this.Log( $"{this} is going to storage with {CarriedGood}" );
        Storing = StoringPhase.ReturningToStorage;

        await GoToNearestStorage( Token );
      } catch ( OperationCanceledException ) {
        DisposeCarriedGoodTo( served.ProductionStorage );
        throw;
      }
    }

    private void StoreGoods() {
      StoreWithSound( CarriedGood );
      DisposeCarriedGood();
    }

    /// <summary>
    /// Collects the ingredients storages whose owners are in range of the home storage and sorts
    /// them nearest first. It returns the first non-empty request for up to full capacity; default
    /// means no request.
    /// </summary>
    private GoodRequest GetBestGoodToObtain() {
      storagesCache.Clear();
      foreach ( var s in StorageService.IngredientsStorages.Values )
        if ( storage.InDistance( s.owner ) )
          storagesCache.Add( s );

      storagesCache.Sort( SortByDistsance );

      foreach ( var ingredientsStorage in storagesCache ) {
        var request = ingredientsStorage.GetCurrentRequest( GetMaxCapacity() );
        if ( !request.IsNone() )
          return request;
      }

      return default;
    }

    /// <summary>
    /// Candidates need an output storage, some good with at least minGoods, and a position in
    /// range. The nearest candidate that can or should be unloaded is returned, or null if there is
    /// none.
    /// </summary>
    private ProductionBuilding GetBuildingToUnload( int minGoods ) {
      productionBuildingsCache.Clear();
      foreach ( var b in BuildingsService.ProductionBuildings )
        if ( b.ProductionStorage != null && HasMinGoods( b.ProductionStorage, minGoods ) && storage.InDistance( b ) )
          productionBuildingsCache.Add( b );

      productionBuildingsCache.Sort( SortByDistsance );

      foreach ( var b in productionBuildingsCache )
        if ( b.CanBeUnloaded() || b.ShouldBeUnloaded() )
          return b;

      return null;
    }

    /// <summary>
    /// minGoods of zero or less lets any building through, even one with an empty output.
    /// </summary>
    private bool HasMinGoods( BuildingStorage storage, int minGoods ) {
      return minGoods <= 0 || storage.Goods.goods.Values.Any( amount => amount >= minGoods );
    }

    private int SortByDistsance( BuildingIngredientsStorage x, BuildingIngredientsStorage y ) {
      return GetSimpleDistance( x.owner ).CompareTo( GetSimpleDistance( y.owner ) );
    }

    private int SortByDistsance( ProductionBuilding x, ProductionBuilding y ) {
      return GetSimpleDistance( x ).CompareTo( GetSimpleDistance( y ) );
    }

    /// <summary>
    /// This is the straight line from the cart to the entrance, not the path length.
    /// </summary>
    private float GetSimpleDistance( Building building ) {
      return Vector3.Distance( Position, building.Entrance );
    }

    /// <summary>
    /// Resets both phases so that IsIdle turns true and the cart's next update can hand out a new
    /// task.
    /// </summary>
    private void FinishTask() {
      state.servedBuilding = 0;
      Delivery = DeliveryPhase.None;
      Storing = StoringPhase.None;
      StopWatchingForBuildingRemoval();
      if ( DebugModes.DeepLogs )
        this.Log( $"{this} finished his tasks. Is idle? {IsIdle()}" );
    }

    private Building GetTargetStorageOwner() {
      return BuildingsService.GetBuilding( state.targetStorage );
    }

    private IStorage GetTargetStorage() {
      return StorageService.GetStorage( state.targetStorage );
    }

    private IStorage GetStorageToReleaseGoods() {
      // Storage can be removed in meantime
      var storage = StorageService.GetStorage( state.targetStorage );

      if ( storage != null )
        return storage;

      var main = StorageService.Main;

      return main;
    }

    private Building GetTargetBuilding() {
      return BuildingsService.GetBuilding( state.servedBuilding );
    }

    private ProductionBuilding GetTargetProductionBuilding() {
      return GetTargetBuilding() as ProductionBuilding;
    }

    private BuildingIngredientsStorage GetTargetIngredientsStorage() {
      return StorageService.GetIngredientsStorage( state.servedBuilding );
    }

    /// <summary>
    /// Three triggers end the job: the building is removed, goes to sleep, or finishes a move.
    /// AddTo also ties each subscription to the cart's lifetime.
    /// </summary>
    private void WatchForBuildingRemoval( Building building ) {
      interruptionEvents.Add(
        building.IsRemoved.Where( v => v )
        .Subscribe( ReactToRemovedTargetBuilding )
        .AddTo( cart )
      );

      interruptionEvents.Add(
        building.IsSleeping.Where( v => v )
        .Subscribe( ReactToRemovedTargetBuilding )
        .AddTo( cart )
      );

      interruptionEvents.Add(
        GameBlackboardService.BuildingMoveFinished.Where( b => b == building )
        .Subscribe( ReactToRemovedTargetBuilding )
        .AddTo( cart )
      );
    }

    private void StopWatchingForBuildingRemoval() {
      foreach ( var iEvent in interruptionEvents )
        iEvent.Dispose();
      interruptionEvents.Clear();
    }

    /// <summary>
    /// Stops the current action, then clears the served building, both phases and the watchers.
    /// </summary>
    public void ReactToRemovedTargetBuilding() {
      StopCurrentAction();
      FinishTask();
    }

    protected override bool IsIdle() {
      return Delivery == DeliveryPhase.None && Storing == StoringPhase.None;
    }

    public override void OnActionCancelled() {
      Delivery = DeliveryPhase.None;
      Storing = StoringPhase.None;
    }

    /// <summary>
    /// Cancels any running job, removes the cart from its home storage and drops the state from
    /// StateService. Cart.MakeLastBreath calls this when the cart dies.
    /// </summary>
    public override void Dispose() {
      CancelCurrentAsyncAction();
      LeaveBuilding();
      StateService.Unregister( state );
    }

    private void LeaveBuilding() {
      storage?.RemoveCart( Id );
      state.workplaceId = 0;
    }

    /// <summary>
    /// An active storing job takes precedence in the description; otherwise the delivery phase is
    /// described, and None gives the idle text.
    /// </summary>
    public override string GetStateDescription() {
      if ( state.storingPhase <= StoringPhase.None )
        return GetDeliveryStateDesc();
      else
        return GetStoringStateDesc();
    }

    private string GetDeliveryStateDesc() {
      switch ( state.deliveryPhase ) {
        case DeliveryPhase.GoingToStorage:
          return GetText( "GameUI_ProductionSlot_Tooltip_MovingForIngredients_Desc" );

        case DeliveryPhase.GoingToServedBuilding:
          return GetText( "GameUI_ProductionSlot_Tooltip_MovingWithIngredients_Desc" );

        default:
          return GetText( "GameUI_ProductionSlot_Tooltip_Idling_Desc" );
      }
    }

    private string GetStoringStateDesc() {
      switch ( state.storingPhase ) {
        case StoringPhase.GoingToServedBuilding:
          return GetText( "GameUI_ProductionSlot_Tooltip_MovingToStore_Desc" );

        case StoringPhase.ReturningToStorage:
          return GetText( "GameUI_ProductionSlot_Tooltip_Storing_Desc" );

        default:
          return GetText( "GameUI_ProductionSlot_Tooltip_Idling_Desc" );
      }
    }


    /// <summary>
    /// The phases are ordered, and the code compares them with &lt; and &gt; to skip steps finished
    /// before a save.
    /// </summary>
    public enum DeliveryPhase {
      None,
      GoingToStorage,
      GoingToServedBuilding,
    }

    /// <summary>
    /// Ordered like DeliveryPhase, for the same phase comparisons in GoForGoods and GoToStorage.
    /// </summary>
    public enum StoringPhase {
      None,
      GoingToServedBuilding,
      ReturningToStorage,
    }
  }
}
