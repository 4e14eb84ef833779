/*
 * Recycles instances of prefabs, either as plain GameObjects or as components, so they can be
 * reused instead of instantiated again. Each prefab reference keys its own queue of idle
 * instances. Get dequeues an instance, or instantiates a new one when the queue is missing or
 * empty. Return deactivates and unparents an instance, then enqueues it under the prefab it was
 * made from. Callers must pass Return the same prefab they passed to Get, because the prefab
 * reference is the only key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class PoolService : Service, IPoolService
    {
        /// <summary>
        /// Idle GameObject instances keyed by their prefab; a queue exists only once Return has
        /// been called for that prefab.
        /// </summary>
        private Dictionary<GameObject, Queue<GameObject>> goPools =
            new Dictionary<GameObject, Queue<GameObject>>();

        /// <summary>
        /// Component pools are kept apart from goPools, so each Get overload reads only its own
        /// dictionary.
        /// </summary>
        private Dictionary<Component, Queue<Component>> componentsPools =
            new Dictionary<Component, Queue<Component>>();

        public GameObject Get(GameObject prefab, Transform parent = null, bool enable = true)
        {
            if (!goPools.ContainsKey(prefab) || goPools[prefab].Count == 0)
            {
                var created = Object.Instantiate(prefab, parent);
                created.SetActive(enable);
                return created;
            }

            var go = goPools[prefab].Dequeue();
            if (parent != null)
            {
                // With worldPositionStays false, the instance keeps its local values under the new
                // parent; without a parent it stays at the scene root, where Return left it.
                go.transform.SetParent(parent, false);
            }

            // Undoes rotation changes made by a previous user; position and scale are not reset
            // here.
            go.transform.localRotation = prefab.transform.rotation;
            go.SetActive(enable);

            return go;
        }

        public T Get<T>(T prefab, Transform parent = null, bool enable = true)
            where T : Component
        {
            if (!componentsPools.ContainsKey(prefab) || componentsPools[prefab].Count == 0)
            {
                T created = Object.Instantiate(prefab, parent);
                created.gameObject.SetActive(enable);
                return created;
            }

            T component = (T) componentsPools[prefab].Dequeue();
            if (parent != null)
            {
                component.transform.SetParent(parent, false);
            }

            component.transform.localRotation = prefab.transform.rotation;
            component.SetActive(enable);

            return component;
        }

        public void Return(GameObject prefab, GameObject instance)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(instance);
            }

            // Once detached, the pooled object no longer follows its old parent or gets destroyed
            // along with it.
            instance.transform.SetParent(null);
            instance.SetActive(false);

            if (!goPools.ContainsKey(prefab))
            {
                goPools[prefab] = new Queue<GameObject>();
            }

            goPools[prefab].Enqueue(instance);
        }

        public void Return<T>(T prefab, Component instance)
            where T : Component
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(instance);
            }

            instance.transform.SetParent(null);
            instance.SetActive(false);

            if (!componentsPools.ContainsKey(prefab))
            {
                componentsPools[prefab] = new Queue<Component>();
            }

            componentsPools[prefab].Enqueue(instance);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Only the bookkeeping is dropped; this method does not destroy the pooled instances
            // themselves.
            goPools.Clear();
            componentsPools.Clear();
        }
    }
}
