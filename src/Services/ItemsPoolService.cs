/*
 * Recycles goods and goods-pile objects in separate pools keyed by good name. Getting an object
 * takes the first pooled instance for that name; if the pool is empty it instantiates the good's
 * own prefab, or the default prefab when the good has none. Either way the object is parented,
 * placed at zero local position with identity rotation, and activated. Releasing detaches the
 * object, resets its scale, deactivates it and appends it to the list for its key.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services
{
    public class ItemsPoolService : GameService, IItemsPoolService
    {
        private Dictionary<string, List<Transform>> goodsPool = new();
        private Dictionary<string, List<GoodsPile>> pilesPool = new();

        public GameObject GetGood(string goodName, Transform parent)
            => Get(goodName, parent, goodsPool, CreateGood).gameObject;

        public GoodsPile GetPile(string goodName, Transform parent) => Get(goodName, parent, pilesPool, CreatePile);

        /// <summary>
        /// The list for a name is created on first request, so an unseen name gives an empty list
        /// and falls through to creation.
        /// </summary>
        private T Get<T>(string goodName, Transform parent, Dictionary<string, List<T>> pool, Func<string, T> creationMethod) where T : Component
        {
            if (!pool.ContainsKey(goodName)) pool[goodName] = new List<T>();

            if (pool[goodName].Count == 0)
            {
                var obj = creationMethod.Invoke(goodName);

                Reset(obj.gameObject, parent);
                return obj;
            }

            // Takes index 0 while Release appends at the end, so objects are handed out in the
            // order they were released.
            var found = pool[goodName][0];
            pool[goodName].Remove(found);
            Reset(found.gameObject, parent);

            return found;
        }

        private Transform CreateGood(string goodName)
            => UnityEngine.Object.Instantiate(GetGoodPrefab(Serviceable.Settings.GetGood(goodName))).transform;

        private GoodsPile CreatePile(string goodName)
            => UnityEngine.Object.Instantiate(GetPilePrefab(Serviceable.Settings.GetGood(goodName)));

        private GameObject GetGoodPrefab(GoodModel model)
            => model.prefab != null ? model.prefab : Serviceable.Prefabs.DefaultGoodPrefab;

        private GoodsPile GetPilePrefab(GoodModel model)
            => model.pilePrefab != null ? model.pilePrefab : Serviceable.Prefabs.DefaultGoodsPilePrefab;

        private void Reset(GameObject go, Transform parent)
        {
            go.transform.SetParent(parent);
            go.transform.localPosition = Constants.Vector3Zero;
            go.transform.localRotation = Quaternion.identity;
            go.SetActive(true);
        }

        public void ReleaseGood(string goodName, GameObject go) => Release(goodName, go.transform, goodsPool);
        public void ReleasePile(string goodName, GoodsPile pile) => Release(goodName, pile, pilesPool);

        private void Release<T>(string key, T obj, Dictionary<string, List<T>> pool) where T : Component
        {
            if (!pool.ContainsKey(key)) pool.Add(key, new List<T>());

            // Detaching means that destroying the previous parent later does not take the pooled
            // object with it. Scale is reset here because Reset sets only position, rotation,
            // parent and active state.
            obj.transform.SetParent(null);
            obj.transform.localScale = Constants.Vector3One;
            obj.SetActive(false);
            pool[key].Add(obj);
        }
    }
}
