/*
 * Base component that wraps common GameObject operations and fills serialized references by
 * walking the hierarchy. The Ensure helpers keep a reference that is already set. Otherwise they
 * look the object up through FindGameObject, which climbs parentsUp ancestors with GetParent. It
 * then takes that ancestor, a relative path under it, or the first object below it with a given
 * name. Lookup failures end as warnings and null results rather than exceptions. GetOrCreate and
 * HideRest together let a list of sibling components grow by cloning its last entry, and
 * deactivate the entries past a given index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania
{
    public class BaseMB : MonoBehaviour
    {
        /// <summary>
        /// Relies on Unity's overloaded equality, under which a destroyed component compares equal
        /// to null even though the C# reference remains.
        /// </summary>
        public bool Destroyed => this == null;
        public bool ActiveSelf => gameObject.activeSelf;
        public bool ActiveInHierarchy => gameObject.activeInHierarchy;
        public Vector3 Position => transform.position;

        public void SetActive(bool active)
        {
            // Returns early when the object already has the requested state, so repeated calls
            // change nothing.
            if (active == gameObject.activeSelf)
                return;

            gameObject.SetActive(active);
        }

        /// <summary>
        /// Inverted: passing true deactivates the object.
        /// </summary>
        public void SetInactive(bool active) => SetActive(!active);
        public void Activate() => SetActive(true);
        public void Deactivate() => SetActive(false);
        public void SetEnabled(bool isEnabled) => enabled = isEnabled;
        public void Destroy() => Destroy(gameObject);
        public void Destroy(float delay) => Destroy(gameObject, delay);
        public void SetAsDirty() => SetAsDirty(this);

        public static void RegisterForUndo(UnityEngine.Object objectToUndo, string actionName) { }

        protected void SetAsDirty(UnityEngine.Object obj)
        {
        }

        /// <summary>
        /// The child is resolved through FindChild; a found child that lacks T logs an error, and
        /// the null component is still returned to the caller.
        /// </summary>
        protected T GetComponentInChild<T>(string path)
        {
            var child = FindChild(path);
            var component = child.GetComponent<T>();

            if (component == null)
                Log.Error($"No component: {typeof(T)} in child: {path}");

            return component;
        }

        public GameObject FindChild(string path)
        {
            var child = transform.Find(path);

            if (child == null)
                Log.Error($"No child in path: {path}");

            return child.gameObject;
        }

        public virtual void LogInfo(object obj) => Log.Info(obj, this);
        public virtual void LogWarning(object obj) => Log.Warning(obj, this);
        public virtual void LogError(object obj) => Log.Error(obj, this);
        public virtual void LogException(Exception exc) => Log.Exception(exc, this);

        /// <summary>
        /// Keeps currentValue when it is set. This uses Unity's null check, so a destroyed
        /// reference counts as missing. Otherwise it looks T up on the object chosen by path,
        /// parentsUp and name, and assigns null with a warning when nothing matches.
        /// </summary>
        protected void EnsureComponent<T>(
            T currentValue, out T result, string path = null, int parentsUp = 0, string name = null
        ) where T : Component
        {
            if (currentValue != null)
            {
                result = currentValue;
                return;
            }

            var component = FindComponent<T>(path, parentsUp, name);

            if (component == null)
                Debug.LogWarning("Can't ensure component for " + gameObject.name + " of type " + typeof(T).Name);

            result = component;

            SetAsDiry();
        }

        /// <summary>
        /// Forms for game objects: out always looks the object up, ref keeps one already set.
        /// </summary>
        protected void EnsureComponent(out GameObject result, string path) => EnsureComponent(null, out result, path);

        /// <summary>
        /// Passes the field as both current value and output, so an assigned field stays and an
        /// empty one is filled in place.
        /// </summary>
        protected void EnsureComponent(ref GameObject field, string path = null, int parentsUp = 0) =>
            EnsureComponent(field, out field, path, parentsUp);

        /// <summary>
        /// Collects the matching components, then drops any listed in toExclude while keeping the
        /// rest in order.
        /// </summary>
        protected void EnsureArray<T>(
            List<T> currentValue, out List<T> result, IList<T> toExclude, string path = null, int parentsUp = 0
        )
            where T : Component
        {
            EnsureArray(currentValue.ToArray(), out T[] newResult, path, parentsUp);

            result = newResult.Except(toExclude).ToList();
        }

        protected void EnsureArray<T>(List<T> currentValue, out List<T> result, string path = null, int parentsUp = 0)
            where T : Component
        {
            EnsureArray(currentValue.ToArray(), out T[] newResult, path, parentsUp);

            result = newResult.ToList();
        }

        /// <summary>
        /// Gathers every T below the object chosen by path and parentsUp, including inactive ones.
        /// </summary>
        protected void EnsureArray<T>(T[] currentValue, out T[] result, string path = null, int parentsUp = 0)
            where T : Component
        {
            result = GetComponentsInChildren<T>(FindGameObject(path, parentsUp));
            SetAsDiry();
        }

        T[] GetComponentsInChildren<T>(GameObject go)
            where T : Component
        {
            // The true argument includes inactive children. Unity's call also returns components
            // on go itself, and the filter removes them, so only descendants remain.
            var components = go.GetComponentsInChildren<T>(true);

            return components
                .Where(g => g.gameObject != go)
                .ToArray();
        }

        protected void EnsureComponent(GameObject currentValue, out GameObject result, string path = null,
            int parentsUp = 0, string name = null)
        {
            if (currentValue != null)
            {
                result = currentValue;
                return;
            }

            // Same lookup as the component form, but it returns the GameObject itself; with no
            // path and no name this is the ancestor parentsUp levels up.
            var child = FindGameObject(path, parentsUp, name);

            if (child == null)
                Debug.LogWarning("Can't ensure component for " + gameObject.name + " of type GameObject");

            result = child;

            SetAsDiry();
        }

        /// <summary>
        /// A null path means the ancestor itself; a name is looked for at any depth below it.
        /// Missing parents or paths are swallowed into warnings and give null.
        /// </summary>
        GameObject FindGameObject(string path, int parentsUp, string name = null)
        {
            GameObject go = null;

            try
            {
                var parent = GetParent(parentsUp);
                // A name takes precedence over a path, and the name search covers the ancestor
                // itself and inactive objects. First throws when nothing has the name, and Find
                // yields null, so .gameObject throws. Both cases land in the catch and leave go
                // null.
                go = name != null
                    ? parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject
                    : path == null ? parent.gameObject : parent.Find(path).gameObject;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                Debug.LogWarning($"Can't find game object at {path} with {parentsUp} parents up");
            }

            return go;
        }

        T FindComponent<T>(string path, int parentsUp, string name) where T : Component
        {
            var go = FindGameObject(path, parentsUp, name);

            if (go == null)
                return null;

            return go.GetComponent<T>();
        }

        Transform GetParent(int parentsUp)
        {
            var parent = transform;

            // Walks up one parent per step; for example, parentsUp 2 gives the grandparent. Going
            // past the root yields null, which makes the later lookup throw into the catch.
            for (var i = 0; i < parentsUp; i++)
                parent = parent.parent;

            return parent;
        }

        void SetAsDiry()
        {
        }

        protected void HideRest<T>(IList<T> arr, int hideFrom)
            where T : Component
        {
            // Deactivates every entry from hideFrom to the end. A hideFrom at or past Count does
            // nothing, and earlier entries are not reactivated.
            for (var i = hideFrom; i < arr.Count; i++) arr[i].SetActive(false);
        }

        /// <summary>
        /// Needs at least one entry to clone from. An index below Count returns the existing entry.
        /// Otherwise the last entry is cloned under the same parent with the same name, appended
        /// and returned. Each call appends at most one, so with 3 entries, index 3 yields a new
        /// fourth entry.
        /// </summary>
        protected T GetOrCreate<T>(List<T> list, int index)
            where T : Component
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(list.Count >= 1);

            if (list.Count > index)
                return list[index];

            var last = list.Last();
            var go = Instantiate(last, last.transform.parent);

            go.name = last.name;

            list.Add(go);

            return go;
        }

        public System.Threading.CancellationToken GetDestroyToken()
        {
            // UniTask's token, cancelled when this component is destroyed.
            return this.GetCancellationTokenOnDestroy();
        }
    }
}
