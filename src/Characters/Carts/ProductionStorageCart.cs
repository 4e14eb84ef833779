/*
 * Drives a cart that hauls goods out of one production building's storage to the nearest storage.
 * A delivery runs LockGood, CollectGoodsFromMine and StoreCollectedGood in that order. The current
 * step is kept in the shared state's storingPhase, so a restored cart can resume mid-trip. A cart
 * is built either fresh for a building, which creates, links and registers its state, or from
 * saved state, after which Restore must run to look the building up by workplaceId. Cancelling
 * either walk releases the reservation or returns the carried good to the building, then rethrows.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Carts
{
public class ProductionStorageCart : CartRole
{
    /// <summary>
    /// The steps compare phases with &gt;, so this declaration order lets a resumed delivery skip
    /// the steps it has already done.
    /// </summary>
    public enum StoringPhase
    {
        None,
        GoingToBuilding,
        ReturningToStorage
    }


    protected override ActorRoleState State => state;

    public StoringPhase Storing { get => state.storingPhase; private set => state.storingPhase = value; }

    private ProductionStorageCartState state;
    private ProductionBuilding           building;

    public ProductionStorageCart(Cart cart, ProductionBuilding building) : base(cart)
    {
        Assert.IsNotNull(building);

        state = new ProductionStorageCartState(cart.Id);

        JoinBuilding(building);

        StateService.Register(state);
    }

    /// <summary>
    /// Restore path: building stays unset until Restore resolves it from state.workplaceId.
    /// </summary>
    public ProductionStorageCart(Cart cart, ProductionStorageCartState state) : base(cart)
    {
        this.state = state;
    }

    private void JoinBuilding(ProductionBuilding building)
    {
        Assert.IsNotNull(building);

        this.building    = building;
        state.workplaceId = building.Id;
        building.AddCart(Id);
    }

    /// <summary>
    /// Starts a delivery only when the building reports that it should or can be unloaded;
    /// otherwise the cart stays idle.
    /// </summary>
    public override void LookForNewTask()
    {
        if (DebugModes.Assertions)
        {
            Assert.IsNotNull(building);
            Assert.IsTrue(state.workplaceId > 0);
        }

        if (building.ShouldBeUnloaded() || building.CanBeUnloaded())
        {
            ExecuteStoring().Forget();
            return;
        }
    }


    public override void Restore()
    {
        base.Restore();

        building = BuildingsService.GetMine(state.workplaceId);

        // A saved phase other than None means a delivery was in progress, so it resumes without
        // waiting for LookForNewTask.
        if (Storing != StoringPhase.None)
            ExecuteStoring().Forget();
    }

    private async UniTaskVoid ExecuteStoring()
    {
        if (DebugModes.DeepLogs)
            this.Log($"{this} is going to deliver goods from {building} to storage");

        LockGood();
        await CollectGoodsFromMine();
        await StoreCollectedGood();
    }

    private async UniTask CollectGoodsFromMine()
    {
        // In ReturningToStorage the good was already taken before saving, so the walk to the
        // building is skipped.
        if (Storing > StoringPhase.GoingToBuilding)
            return;

        try
        {
            Storing = StoringPhase.GoingToBuilding;
            await GoTo(building, Token);

            // Take hands over what was locked under this cart's Id.
            SetCarriedGood(building.ProductionStorage.Take(Id));
        }
        catch (OperationCanceledException)
        {
            // Frees the reservation LockGood made under this cart's Id.
            building.ProductionStorage.Release(Id);
            throw;
        }
    }

    private void LockGood()
    {
        // Past None the lock was made before saving, so it is not made twice.
        if (Storing > StoringPhase.None)
            return;

        // Reserves the first stored good, limited to the cart's maximum capacity.
        building.ProductionStorage.Lock(Id, building.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
    }

    private async UniTask StoreCollectedGood()
    {
        if (DebugModes.DeepLogs)
            this.Log($"{this} is going to storage with {CarriedGood}");

        await GoToStorage();
        StoreGoods();
    }

    private async UniTask GoToStorage()
    {
        try
        {
            Storing = StoringPhase.ReturningToStorage;
            await GoToNearestStorage(Token);
        }
        catch (OperationCanceledException)
        {
            // Goods that were picked up but not delivered go back into the building's storage.
            DisposeCarriedGoodTo(building.ProductionStorage);
            throw;
        }
    }

    private void StoreGoods()
    {
        StoreWithSound(CarriedGood);
        DisposeCarriedGood();
        Storing = StoringPhase.None;
    }

    /// <summary>
    /// Cancels any running delivery, then detaches from the building and drops the state from the
    /// state service.
    /// </summary>
    public override void Dispose()
    {
        CancelCurrentAsyncAction();
        LeaveBuilding();

        StateService.Unregister(state);
    }

    /// <summary>
    /// Resetting to None makes IsIdle true again.
    /// </summary>
    public override void OnActionCancelled() => Storing = StoringPhase.None;

    private void LeaveBuilding()
    {
        building?.RemoveCart(Id);
        state.workplaceId = 0;
    }

    protected override bool IsIdle() => Storing == StoringPhase.None;

    public override string GetStateDescription()
    {
        switch (state.storingPhase)
        {
            case StoringPhase.GoingToBuilding:     return GetText("GameUI_ProductionSlot_Tooltip_MovingToStore_Desc");
            case StoringPhase.ReturningToStorage:  return GetText("GameUI_ProductionSlot_Tooltip_Storing_Desc");
            default:                               return GetText("GameUI_ProductionSlot_Tooltip_Idling_Desc");
        }
    }
}
}
