/*
 * A storage building worked by haulers. Its Goods property always points to the main storage's
 * state goods, so every Storage instance reads and writes that one shared collection. Storing
 * raises GoodAdded and, for a good never collected before, OnGoodDiscovered. Locking raises
 * GoodRemoved, releasing raises GoodAdded, and taking a locked good raises nothing because it was
 * already reported when locked. Hauler workplaces are active only when the meta perk for main or
 * secondary storages is unlocked. The building also handles blight cysts, hauling range checks,
 * food counts and cleanup on removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {
public class Storage : ProductionBuilding, IStorage {
    public StorageState   state;
    public StorageView    view;
    public StorageModel   model;
    public BuildingBlight blight;

    //Building
    public override BuildingState BuildingState => state;
    public override BuildingView  BuildingView  => view;
    public override BuildingModel BuildingModel => model;

    // StorageService
    public LockedGoodsCollection Goods => GameMB.StorageService.Main.state.goods;

    protected override bool ShouldShowEntrance => true;

    // IStorage
    Building IStorage.Owner => this;

    // IConstructionProgressHolder
    public override UpgradableBuildingState UpgradableState => state;
    public override UpgradableBuildingModel UpgradableModel => model;
    public override bool HasUpgrades => model.levels.Length != 0;

    // IWorkplaceHolder
    public override string Profession => model.profession.Name;
    public override int[] Workers => state.workers;

    public override WorkplaceModel[] Workplaces => model.workplaces;

    // IProductionBuilding
    protected override ProductionBuildingView ProductionView => view;

    public override ProductionBuildingState ProductionBuildingState => state;

    /// <summary>
    /// Depends on whether this is the main storage or a secondary one; see AreHaulersUnlocked.
    /// </summary>
    public override bool AreWorkplacesActive => AreHaulersUnlocked();

    /// <summary>
    /// Model and state must be set before blight.SetUp, which receives this building and the
    /// state's blight data.
    /// </summary>
    public void SetUp(StorageModel model, StorageState state) {
      this.model = model;
      this.state = state;
      blight.SetUp(this, state.blight);
    }

    /// <summary>
    /// RestoreBuilding runs after SetUp so the base restore sees the loaded state.
    /// </summary>
    public void Restore(StorageModel model, StorageState state) {
      SetUp(model, state);
      RestoreBuilding();
    }

    /// <summary>
    /// The workers indicator is always hidden for storages.
    /// </summary>
    protected override void UpdateWorkersIndicator() {
      view.ShowWorkers(false);
    }

    /// <summary>
    /// Storages produce nothing, so there is nothing to update.
    /// </summary>
    public override void UpdateProduction() { }

  #region Goods

    public void Store(Good good) {
      // Checked before Add, because once the good is added it counts as collected. Example: the
      // first wood ever stored fires OnGoodDiscovered("wood"), and later wood does not.
      var isFirst = !Goods.WasCollected(good.name);
      LogInfo($"Store {good} in main storage");
      Goods.Add(good);
      CallGoodAdded(good);
      if (isFirst) {
        GameMB.GameBlackboardService.OnGoodDiscovered.OnNext(good.name);
      }
    }

    public void Store(IList<Good> goods) {
      foreach (var good in goods) {
        Store(good);
      }
    }

    public void Store(GoodRef[] goods) {
      foreach (var goodRef in goods) {
        Store(goodRef.ToGood());
      }
    }

    public void Store(GoodsCollection collection) {
      foreach (var goodData in collection.goods) {
        Store(new Good(goodData.Key, goodData.Value));
      }
    }

    public bool IsAvailable(string goodName, int amount = 1) {
      return Goods.Contains(new Good(goodName, amount));
    }

    public bool IsAvailable(Good good) {
      return Goods.Contains(good);
    }

    public bool IsAvailable(GoodRef goodRef) {
      return Goods.Contains(goodRef);
    }

    public bool AreAllAvailable(Good[] goods) {
      return Goods.Contains(goods);
    }

    public bool AreAllAvailable(GoodRef[] goodRefs) {
      return Goods.Contains(goodRefs);
    }

    public bool IsAnyAvailable(Good[] goods) {
      foreach (var good in goods) {
        if (IsAvailable(good)) {
          return true;
        }
      }

      return false;
    }

    public bool IsAnyAvailable(GoodRef[] goodRefs) {
      foreach (var goodRef in goodRefs) {
        if (IsAvailable(goodRef)) {
          return true;
        }
      }

      return false;
    }

    public bool HasLockedGoodFor(int owner) {
      return Goods.ContainsLock(owner);
    }

    // To get ownerless locked good
    public Good PeekLock(int owner) {
      // The assertion runs only in assertion debug mode; otherwise the result of PeekLockedGood is
      // returned unchecked.
      if (DebugModes.Assertions) {
        Assert.IsTrue(HasLockedGoodFor(owner),
                      $"{owner} want's to peek his locked good but there is none locked for this owner!");
      }
      return Goods.PeekLockedGood(owner);
    }

    // `owner` is generally ID of game element.
    public void Lock(int owner, Good good) {
      // Listeners treat a lock as a removal; Release reverses it with GoodAdded, and Take adds no
      // further event.
      LogInfo($"Lock {good} for {owner}");
      Goods.Lock(owner, good);
      CallGoodRemoved(good);
    }

    public void Release(int owner) {
      LogInfo($"Release {Goods.PeekLockedGood(owner)}");
      // Peeked before Release because the lock entry is gone afterwards and the event needs the
      // good.
      var lockedGood = Goods.PeekLockedGood(owner);
      Goods.Release(owner);
      CallGoodAdded(lockedGood);
    }

    // If there is nothing locked for that `owner` it simply won't do anything
    public void SafeRelease(int owner) {
      if (HasLockedGoodFor(owner)) {
        Release(owner);
      }
    }

    public Good Take(int owner) {
      LogInfo($"Take {Goods.PeekLockedGood(owner)}");
      return Goods.Take(owner);
    }

    // Locks and takes good using building ID as owner.
    public Good Take(Good good) {
      // Going through Lock means GoodRemoved fires once for the taken good.
      Lock(Id, good);
      return Take(Id);
    }

    public void Remove(Good good) {
      LogInfo($"Remove: {good}");
      Goods.Remove(good);
      CallGoodRemoved(good);
    }

    public void Remove(Good[] goods) {
      LogInfo("Remove: " + goods.Stringify());
      foreach (var good in goods) {
        Remove(good);
      }
    }

    public void Remove(GoodRef[] goodRefs) {
      LogInfo("Remove: " + goodRefs.Stringify());
      foreach (var goodRef in goodRefs) {
        Remove(goodRef.ToGood());
      }
    }

    /// <summary>
    /// Uses GetAmount, which counts what isn't locked, so locked goods stay in place. Example: 10
    /// stored with 3 locked removes 7; nothing happens when the amount is 0.
    /// </summary>
    public void RemoveAllOf(string goodName) {
      if (GetAmount(goodName) == 0) return;
      Remove(new Good(goodName, GetAmount(goodName)));
    }

    public int GetAmount(string goodName) {
      return Goods.GetAmount(goodName);
    }

    // Returns amount of goods stored without accountng for amount locked by owners
    public int GetFullAmount(string goodName) {
      return Goods.GetFullAmount(goodName);
    }

    // Returns amount of goods stored taking hauling limit into account
    public int GetAmountWithLimit(string goodName) {
      if (!GameMB.StoragePrefsService.IsLimitActive(goodName)) {
        return GetAmount(goodName);
      }
      // Subtracts the active hauling limit from the available amount. Example: 30 stored with a
      // limit of 20 gives 10.
      return GetAmount(goodName) - GameMB.StoragePrefsService.GetActiveLimit(goodName);
    }

  #endregion

    protected override void Register() {
      GameMB.BuildingsService.Register(this);
    }

    protected override void Unregister() {
      GameMB.BuildingsService.Unregister(this);
    }

    /// <summary>
    /// Base cleanup runs first, then haulers and carts are released; state is unregistered only if
    /// the building was placed.
    /// </summary>
    protected override void OnRemoved() {
      base.OnRemoved();
      ClearWorkers();
      ClearCarts();
      if (state.placed) {
        GameMB.StateService.Unregister(state);
      }
    }

    /// <summary>
    /// Worker slots holding an id of 0 or less are empty and are skipped.
    /// </summary>
    void ClearWorkers() {
      foreach (var workerId in state.workers) {
        if (workerId <= 0) continue;
        this.GetVillagerRole<Hauler>(workerId).ReactToRemovedWorkplace();
      }
    }

    protected override void OnPicked() {
      StoragePanel.Instance.Show(this);
    }

    // MEALS

    public bool HaveAvailableFood() {
      return CountFood() > 0;
    }

    /// <summary>
    /// Sums the amounts of every eatable good in the collection. Example: 3 berries, 2 meat and 5
    /// wood give 5 if only berries and meat are eatable.
    /// </summary>
    public int CountFood() {
      var food = 0;
      foreach (var goodData in Goods.goods) {
        if (MB.Settings.GetGood(goodData.Key).eatable) {
          food += goodData.Value;
        }
      }

      return food;
    }

    protected override void OnPlacingStarted() {
      view.ShowPlacingStarted(this);
    }

    protected override void OnPlaced() {
      view.ShowPlaced();
    }

    protected override void OnFinished() {
      GameMB.GameBlackboardService.StorageFinished.OnNext(this);
    }

    protected override void RegisterState() {
      GameMB.StateService.Register(state);
    }

    void CallGoodAdded(Good good) {
      GameMB.GameBlackboardService.GoodAdded.OnNext(good);
    }

    void CallGoodRemoved(Good good) {
      GameMB.GameBlackboardService.GoodRemoved.OnNext(good);
    }

    public override bool HasBlight() {
      // Needs both a model with at least one cyst and active blight conditions.
      return model.cystsAmount > 0 && GameMB.ConditionsService.IsBlightActive();
    }

    public override BuildingBlight GetBuildingBlight() {
      return blight;
    }

    public bool InDistance(Building building) {
      // Measures between entrance centres. Example: a range of 26 plus extraRange 4 reaches
      // buildings within 30 units.
      return Vector2.Distance(EntranceCenter, building.EntranceCenter) <=
             model.maxWorkingDistance + state.extraRange;
    }

    public bool InDistance(BuildingStorage storage) {
      return InDistance(storage.Owner);
    }

    public bool InDistance(BuildingIngredientsStorage storage) {
      return InDistance(storage.owner);
    }

    bool AreHaulersUnlocked() {
      // Main storage is identified by reference comparison with the service's Main.
      return GameMB.StorageService.Main == this
          ? MB.MetaPerksService.AreMainStorageHaulersUnlocked()
          : MB.MetaPerksService.AreSecondaryStorageHaulersUnlocked();
    }

    /// <summary>
    /// The building can sleep only while it is unfinished.
    /// </summary>
    public override bool CanSleep() {
      return !state.finished;
    }

  #region Editor

    /// <summary>
    /// Base setup runs first; then the view and blight components are ensured.
    /// </summary>
    protected override void EditorSetUp() {
      base.EditorSetUp();
      this.EnsureComponent(out view);
      this.EnsureComponent(out blight);
    }

  #endregion
}
}
