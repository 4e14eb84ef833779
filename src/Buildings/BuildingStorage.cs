/*
 * Holds one building's own goods and decides when that building should be unloaded. SetUp must
 * come first: it sets the owner, works out capacity from the base value plus effects, sets an
 * initial hauling limit, and subscribes to capacity changes. Every store, lock, release and take
 * recomputes the unload flag in the collection. Register and Dispose add this storage to the
 * storage service and remove it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Events;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings {
public class BuildingStorage : LogableMB, IStorage {
    Building building;
    public BuildingGoodsCollection Goods { get; private set; }
    public int Capacity { get; private set; }

    // IStorage
    LockedGoodsCollection IStorage.Goods => Goods;

    public Building Owner => building;

    /// <summary>
    /// The owner must be set before GetFullCapacity, which reads building.Name, and capacity must
    /// be known before CheckForInitilLimit clamps the limit to it.
    /// </summary>
    public void SetUp(Building owner, BuildingGoodsCollection collection, int baseCapacity) {
      Goods    = collection;
      building = owner;
      Capacity = GetFullCapacity(baseCapacity);

      CheckForInitilLimit();
      PrepareForCapacityChanges();
    }

    public void Register() {
      GameMB.StorageService.Register(this);
    }

    /// <summary>
    /// Runs only while the limit is still int.MinValue. Example: capacity 10 and default limit 15
    /// give a limit of 10.
    /// </summary>
    void CheckForInitilLimit() {
      if (Goods.limit == BuildingGoodsCollection.UninitializedLimit) {
        Goods.limit = Mathf.Min(Capacity,
                                GameMB.StorageLimitsService.GetDefaultLimit(building.BuildingModel.Name));
      }
    }

    public void Store(Good good) {
      if (DebugModes.DeepLogs) {
        LogInfo($"Store {good} in {building}");
      }
      Goods.Add(good);
      CheckUnloadingStatus();
    }

    public void Store(IList<Good> goods) {
      if (DebugModes.DeepLogs) {
        LogInfo($"Store {goods.Stringify()} in {building}");
      }
      Goods.Add(goods);
      CheckUnloadingStatus();
    }

    public bool IsAvailable(Good good) {
      return Goods.Contains(good);
    }

    public bool IsAvailable(IList<Good> goods) {
      return Goods.Contains(goods);
    }

    public bool IsAnyAvailable(IList<Good> goods) {
      foreach (var good in goods) {
        if (IsAvailable(good)) {
          return true;
        }
      }

      return false;
    }

    public bool HasLockedGoodFor(int owner) {
      return Goods.ContainsLock(owner);
    }

    // `owner` is generally ID of game element.
    public void Lock(int owner, Good good) {
      if (DebugModes.DeepLogs) {
        LogInfo($"Lock {good} for {owner}");
      }
      Goods.Lock(owner, good);
      CheckUnloadingStatus();
    }

    public void Release(int owner) {
      if (DebugModes.DeepLogs) {
        LogInfo($"Release {Goods.PeekLockedGood(owner)}");
      }
      Goods.Release(owner);
      CheckUnloadingStatus();
    }

    public void SafeRelease(int owner) {
      if (HasLockedGoodFor(owner)) {
        Release(owner);
      }
    }

    public Good Take(int owner) {
      if (DebugModes.DeepLogs) {
        LogInfo($"Take {Goods.PeekLockedGood(owner)}");
      }
      var good = Goods.Take(owner);
      CheckUnloadingStatus();
      return good;
    }

    /// <summary>
    /// Locks under the building's own Id and takes it straight away, so the good passes through the
    /// same lock path as other owners.
    /// </summary>
    public Good Take(Good good) {
      Goods.Lock(building.Id, good);
      var g = Goods.Take(building.Id);
      CheckUnloadingStatus();
      return g;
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
      // Example for an active limit: 8 stored and a service value of -3 give min(8, 5) = 5; a
      // service value of 4 gives min(8, 12) = 8.
      if (!GameMB.StoragePrefsService.IsLimitActive(goodName)) {
        return GetAmount(goodName);
      }
      var max = GameMB.StorageService.GetAmountWithLimit(goodName);
      var amount = GetAmount(goodName);
      return Mathf.Min(amount, amount + max);
    }

    // Unloading

    public bool ShouldBeUnloaded() {
      return Goods.shouldBeUnloaded;
    }

    void CheckUnloadingStatus() {
      Goods.shouldBeUnloaded = GetNewUnloadingStatus();
    }

    /// <summary>
    /// Unloading starts once the count reaches the unload limit and then stays on until the storage
    /// is empty. Example with limit 10: 10 goods set the flag; dropping to 3 keeps it; reaching 0
    /// clears it.
    /// </summary>
    bool GetNewUnloadingStatus() {
      return
          // If produced goods reached or went above storage limit
          !Goods.shouldBeUnloaded && CountGoods() >= GetUnloadLimit()
          // If unload was already requested leave goods to be unloaded
          || Goods.shouldBeUnloaded && CountGoods() > 0;
    }

    /// <summary>
    /// A negative limit means "use full capacity". SetLimit stores -1 when the chosen value equals
    /// capacity.
    /// </summary>
    public int GetUnloadLimit() {
      if (Goods.limit < 0) {
        return Capacity;
      }
      return Goods.limit;
    }

    public int CountGoods() {
      return Goods.Sum();
    }

    /// <summary>
    /// Sets the flag directly; the next recompute keeps it while any goods remain.
    /// </summary>
    public void UnloadRequested() {
      Goods.shouldBeUnloaded = true;
    }

    /// <summary>
    /// False while unloading is already pending or the storage is empty.
    /// </summary>
    public bool CanUnloadBeRequested() {
      return !Goods.shouldBeUnloaded && !IsEmpty();
    }

    public Good GetFirstStoredGood(int max) {
      return Goods.PeekFirst(max);
    }

    public bool IsEmpty() {
      return Goods.Sum() <= 0;
    }

    #region Capacity

    /// <summary>
    /// Changes aimed at a single building are filtered by this building's name; global changes
    /// apply to every building storage.
    /// </summary>
    void PrepareForCapacityChanges() {
      GameMB.EffectsService.OnBuildingStorageCapacityChanged
            .Where(effect => effect.name == building.Name)
            .Subscribe(effect => OnCapacityChanged(effect.amount))
            .AddTo(this);
      GameMB.EffectsService.OnBuildingsStorageGlobalCapacityChanged
            .Subscribe(OnCapacityChanged)
            .AddTo(this);
    }

    /// <summary>
    /// The limit only shrinks here. Example: capacity 10, limit 8, change -3 gives capacity 7 and
    /// limit 7; a limit of -1 stays -1. The unload flag isn't recomputed here.
    /// </summary>
    void OnCapacityChanged(int change) {
      Capacity        += change;
      Goods.limit =  Mathf.Min(Goods.limit, Capacity);
    }

    /// <summary>
    /// Capacity never drops below 1. Example: base 2 with effect -5 gives 1.
    /// </summary>
    int GetFullCapacity(int baseCapacity) {
      return Mathf.Max(
          1,
          baseCapacity + GameMB.EffectsService.GetBuildingStorageCapacity(building.Name)
      );
    }

    #endregion

    #region Limit

    /// <summary>
    /// Choosing the full capacity stores -1, so the limit then follows later capacity changes.
    /// Example with capacity 20: a value of 20 stores -1; a value of 25 stores 20, while the limits
    /// service still receives 25.
    /// </summary>
    public void SetLimit(int value) {
      if (value == Goods.limit) return;
      if (value == Capacity) {
        value = -1;
      }
      Goods.limit = Mathf.Min(value, Capacity);
      GameMB.StorageLimitsService.LimitChanged(building.BuildingModel.Name, value);
      CheckUnloadingStatus();
    }

    #endregion

    /// <summary>
    /// Removes this storage from the service's registry.
    /// </summary>
    public void Dispose() {
      GameMB.StorageService.Unregister(this);
    }
}
}
