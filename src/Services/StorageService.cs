/*
 * Gives access to the main storage and keeps registries of per-building local storages and
 * ingredients storages, keyed by owner id. Loading depends on the map generation, state and game
 * time services, waits until the buildings service reports at least one storage, stores the embark
 * goods in the main storage when WasNotLoaded is set, then starts a repeating 0.1-second update.
 * That update applies timed effects kept in the state: goods granted every 60 seconds of game
 * time, water accrued fractionally per minute, and goods removed at each effect's interval.
 * GetLocalStorageWith chooses the nearest source for a good among main storages and nearby local
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class StorageService : GameService, IStorageService
    {
        /// <summary>
        /// Filled lazily by Main and then reused.
        /// </summary>
        private Storage main;

        /// <summary>
        /// Takes the first value of the buildings service's storages; First throws on an empty
        /// collection, which is why loading waits for a storage before using it.
        /// </summary>
        public Storage Main
        {
            get
            {
                if (main == null)
                {
                    main = Serviceable.BuildingsService.Storages.Values.First();
                }

                return main;
            }
        }

        /// <summary>
        /// Register uses Add, so registering two storages with the same owner id throws; Unregister
        /// of an unknown id does nothing.
        /// </summary>
        public Dictionary<int, BuildingStorage> LocalStorages { get; } = new Dictionary<int, BuildingStorage>();

        public Dictionary<int, BuildingIngredientsStorage> IngredientsStorages { get; } =
            new Dictionary<int, BuildingIngredientsStorage>();

        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.MapGenerationService,
            Serviceable.StateService,
            Serviceable.GameTimeService,
        };

        protected override async UniTask OnLoading()
        {
            await WaitForStorage();
            StoreInitialGoods();
            SetUpUpdate();
        }

        /// <summary>
        /// Polls until a storage exists; DestroyToken cancels the wait if the service is destroyed
        /// first.
        /// </summary>
        private async UniTask WaitForStorage()
        {
            await UniTask.WaitUntil(() => Serviceable.BuildingsService.Storages.Count > 0, cancellationToken: DestroyToken);
        }

        private void StoreInitialGoods()
        {
            if (Serviceable.WasNotLoaded)
            {
                Main.Store(Serviceable.StateService.Conditions.embarkGoods);
            }
        }

        /// <summary>
        /// The assertion only runs when DebugModes.Assertions is on; otherwise an empty storage
        /// list surfaces in Main.
        /// </summary>
        public Storage GetStorage()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Serviceable.BuildingsService.Storages.Count > 0, "Storage is not ready yet!");
            }

            return Main;
        }

        public int GetAmount(string goodName)
        {
            return GetStorage().GetAmount(goodName);
        }

        public bool WasDiscovered(string name)
        {
            return GetStorage().state.goods.WasCollected(name);
        }

        public void Register(BuildingStorage storage)
        {
            LocalStorages.Add(storage.Owner.Id, storage);
        }

        public void Unregister(BuildingStorage storage)
        {
            LocalStorages.Remove(storage.Owner.Id);
        }

        /// <summary>
        /// Starts from a very large distance so any real distance wins. Main storages are
        /// candidates only while the main storage holds more of the good than its limit, and the
        /// nearest one is taken without checking its own stock. Local storages follow when allowed,
        /// each needing to be within maxLocalStorageDistance and to hold the good. Because only
        /// strictly farther storages are skipped, a tie goes to the later one, so a local storage
        /// beats a main storage at equal distance. Example: main at 10, stocked local at 6 with a
        /// maximum of 8 gives the local one; at 9 it gives main. Returns null when nothing
        /// qualifies.
        /// </summary>
        public IStorage GetLocalStorageWith(string goodName, Vector2 pos, bool respectLimit)
        {
            IStorage closest = null;
            float distance = int.MaxValue;

            if (GetAmountWithLimit(goodName) > 0)
            {
                foreach (var storage in Serviceable.BuildingsService.Storages.Values)
                {
                    var dist = Vector2.Distance(storage.EntranceCenter, pos);

                    if (dist > distance) continue;
                    closest = storage;
                    distance = dist;
                }
            }

            if (CanTakeFromLocalStorage(goodName))
            {
                foreach (var storage in LocalStorages.Values)
                {
                    var dist = Vector2.Distance(storage.Owner.EntranceCenter, pos);

                    if (dist > Serviceable.Settings.logisticConfig.maxLocalStorageDistance) continue;
                    if (dist > distance) continue;
                    if (storage.Goods.GetAmount(goodName) <= 0) continue;
                    
                    closest = storage;
                    distance = dist;
                }
            }

            return closest;
        }

        /// <summary>
        /// True when the good has no active limit, or when the main storage is not below its limit.
        /// Example: with the limit active, an amount-with-limit of -3 blocks local storages, 0
        /// allows them.
        /// </summary>
        public bool CanTakeFromLocalStorage(string goodName)
        {
            return !Serviceable.StoragePrefsService.IsLimitActive(goodName) || GetAmountWithLimit(goodName) >= 0;
        }

        public int GetAmountWithLimit(string goodName)
        {
            return Main.GetAmountWithLimit(goodName);
        }

        public bool InDistance(IStorage storage, Building building)
        {
            return Vector2.Distance(storage.Owner.EntranceCenter, building.EntranceCenter)
                   <= Serviceable.Settings.logisticConfig.maxLocalStorageDistance;
        }

        public bool HasStorage(int id)
        {
            return Serviceable.BuildingsService.Storages.ContainsKey(id) || LocalStorages.ContainsKey(id);
        }

        /// <summary>
        /// Main storages are checked first; an id found in neither registry gives null.
        /// </summary>
        public IStorage GetStorage(int id)
        {
            if (Serviceable.BuildingsService.Storages.ContainsKey(id))
            {
                return Serviceable.BuildingsService.GetStorage(id);
            }

            return LocalStorages.ContainsKey(id) ? LocalStorages[id] : null;
        }

        public void Register(BuildingIngredientsStorage storage)
        {
            IngredientsStorages.Add(storage.owner.Id, storage);
        }

        public void Unregister(BuildingIngredientsStorage storage)
        {
            IngredientsStorages.Remove(storage.owner.Id);
        }
        
        /// <summary>
        /// Uses the indexer, so an unregistered id throws KeyNotFoundException.
        /// </summary>
        public BuildingIngredientsStorage GetIngredientsStorage(int id)
        {
            return IngredientsStorages[id];
        }

        /// <summary>
        /// The interval subscription is disposed with the service, stopping all timed effects.
        /// </summary>
        private void SetUpUpdate()
        {
            Serviceable.RXService.Interval(0.1f)
                .Subscribe(_ =>
                {
                    OnSlowUpdate();
                })
                .AddTo(destroyDisposables);
        }
        
        private void OnSlowUpdate()
        {
            UpdateGoodsEffects();
            UpdateWaterEffects();
        }
        
        /// <summary>
        /// At most one grant per update: since the next tick advances by 60, a large jump in game
        /// time is caught up over later updates. Example: next tick 120 at time 250 grants and
        /// moves to 180, then 240, then 300 on following updates.
        /// </summary>
        private void UpdateGoodsEffects()
        {
            if (Serviceable.GameTime >= Serviceable.StateService.Effects.nextGoodsPerMinTick)
            {
                GiveGoodsPerMinute();
            }

            foreach (var goodsEffect in Serviceable.StateService.Effects.goodsToRemove)
            {
                if (Serviceable.GameTime >= goodsEffect.nextTick)
                {
                    UpdateGoodsToRemove(goodsEffect);
                }
            }
        }

        public void GiveGoodsPerMinute()
        {
            GrantGoodsPerMin();
            Serviceable.StateService.Effects.nextGoodsPerMinTick += 60;
        }

        private void GrantGoodsPerMin()
        {
            foreach (var good in Serviceable.StateService.Effects.goodsPerMinute)
            {
                GetStorage().Store(good);
            }
        }

        /// <summary>
        /// Every water type gets the same elapsed game time since the previous update, and the
        /// timestamp is reset after the loop so the next delta starts from now.
        /// </summary>
        private void UpdateWaterEffects()
        {
            foreach (var water in Serviceable.StateService.Effects.waterPerMinute)
            {
                UpdateWaterEffectsTick(water.Key, water.Value,
                    Serviceable.GameTime - Serviceable.StateService.Effects.lastWaterPerMinTick);
            }

            Serviceable.StateService.Effects.lastWaterPerMinTick = Serviceable.GameTime;
        }

        /// <summary>
        /// Accumulates amount/60 units per elapsed second and stores only the whole part once
        /// progress reaches 1, keeping the fraction. Example: 6 per minute over 0.1 s adds 0.01;
        /// progress 2.3 stores 2 and leaves 0.3. When the tanks are full the whole part is dropped
        /// instead of stored.
        /// </summary>
        private void UpdateWaterEffectsTick(string name, int amount, float delta)
        {
            var dict = Serviceable.StateService.Effects.waterPerMinuteProgress;
            if (amount > 0)
            {
                dict.Change(name, amount / 60f * delta);
            }

            if (dict[name] < 1f)
                return;
            
            var water = Serviceable.Settings.GetWater(name);
            if (!Serviceable.RainpunkService.AreTanksFull(water))
            {
                GetStorage().Store(new Good(water.good.Name, (int)dict[name]));
            }

            dict[name] %= 1;
        }

        public void AddsWaterPerMinute(WaterModel water, int amount)
        {
            Serviceable.StateService.Effects.waterPerMinute.Change(water.Name, amount);
        }

        /// <summary>
        /// Applies the same change with a negated amount, so add and remove with equal amounts
        /// cancel out.
        /// </summary>
        public void RemoveWaterPerMinute(WaterModel water, int amount)
        {
            Serviceable.StateService.Effects.waterPerMinute.Change(water.Name, -amount);
        }

        public void AddsGoodPerMinute(Good good)
        {
            Serviceable.StateService.Effects.goodsPerMinute.Add(good);
        }

        public void RemoveGoodPerMinute(Good good)
        {
            Serviceable.StateService.Effects.goodsPerMinute.Remove(good);
        }

        /// <summary>
        /// The effect model is looked up by name and cast; the next tick advances by the effect's
        /// interval, so missed intervals are caught up one per update.
        /// </summary>
        private void UpdateGoodsToRemove(Model.State.TimedGoodsEffectState toRemove)
        {
            var effect =
                Serviceable.Settings.GetEffect(toRemove.model) as Model.Effects.RemoveGoodsInTimeEffectModel;

            RemoveByEffect(effect);
            toRemove.nextTick += effect.interval;
        }

        /// <summary>
        /// Starts at a random good and wraps around the list, removing as much as each good has
        /// until model.amount is used up. Example: three goods, amount 5, start index 1 holding 2
        /// removes 2, index 2 holding 10 removes 3, then stops. If the storage holds less in total,
        /// the remainder is simply not removed.
        /// </summary>
        private void RemoveByEffect(Model.Effects.RemoveGoodsInTimeEffectModel model)
        {
            var storage = GetStorage();
            var remaining = model.amount;
            var random = RNG.Int(0, model.possibleGoods.Length);
            for (var i = 0; i < model.possibleGoods.Length; i++)
            {
                var goodModel = model.possibleGoods[(i + random) % model.possibleGoods.Length];
                var removed = Mathf.Min(storage.GetAmount(goodModel.Name), remaining);
                if (removed == 0)
                    continue;

                storage.Remove(new Good(goodModel.Name, removed));
                remaining -= removed;
                if (remaining == 0)
                    break;
            }
        }
    }
}
