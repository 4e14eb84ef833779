/*
 * Holds a building's goods collection for the storage service and answers its good requests
 * through a function supplied at setup. SetUp must run before Register, since the service receives
 * this object. GetCurrentRequest passes its capacity argument straight to the stored function.
 * Dispose unregisters the object.
 */
using System;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings {
    public class BuildingIngredientsStorage : GameMB {
        
        public Building owner;
        public GoodsCollection goods;

        private Func<int, GoodRequest> requestFunc;

        public void SetUp(Building owner, GoodsCollection goods, Func<int, GoodRequest> requestFunc) {
            this.owner = owner;
            this.goods = goods;
            this.requestFunc = requestFunc;
        }

        public void Register() {
            GameMB.StorageService.Register(this);
        }

        public void Dispose() {
            GameMB.StorageService.Unregister(this);
        }

        public void Add(Good good) {
            goods.Add(good);
        }

        public GoodRequest GetCurrentRequest(int maxCapacity) {
            return requestFunc(maxCapacity);
        }

    }
}
