// Stand-in for the engine (UnityEngine): game objects, their components, activation and search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAsset;    // a loaded prefab: never alive, only copied
        internal bool m_Building;   // being copied by Instantiate: life cycle held back
        internal Transform m_Transform;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = Lifecycle.BuildingAsset;
            var tr = components != null && components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(tr);
            m_Transform = tr;
            if (!m_IsAsset) Lifecycle.Register(this);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && !m_IsAsset && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        /// <summary>
        /// Any int is kept as the layer in this stub, unlike Unity, which only accepts 0 to 31 and
        /// logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        internal bool IsLive => !m_Building && activeInHierarchy;

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores this call in this stub, unlike Unity, which
            // throws a MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            if (wasLive && !IsLive) Lifecycle.DisableTree(this);
            else if (!wasLive && IsLive) Lifecycle.Activate(this);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError($"Cannot add component of type {componentType.Name}: it is abstract or not a component.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_Transform)) return null;
                var nt = (Transform)Activator.CreateInstance(componentType, true);
                nt.CopyFrom(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = nt;
                nt.m_GameObject = this;
                m_Transform.m_Destroyed = true;
                m_Transform = nt;
                return nt;
            }
            if (Lifecycle.IsSingle(componentType) && GetComponent(componentType) != null) return null;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (IsLive) Lifecycle.AwakeAndEnable(c);
            return c;
        }

        /// <summary>
        /// A type that is neither a component nor an interface just gives null in this stub, unlike
        /// Unity, which throws an ArgumentException.
        /// </summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
            => Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
            => Ancestors(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);

        // this object and every descendant, depth first; inactive ones (and what is under them) only when asked
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !m_IsAsset) yield break;
            if (!includeInactive && m_IsAsset && !m_ActiveSelf) yield break;
            yield return this;
            foreach (var child in m_Transform.m_Children.ToArray())
                foreach (var g in child.gameObject.Descendants(includeInactive))
                    yield return g;
        }

        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy || m_IsAsset) yield return t.gameObject;
        }

        // ---- search ----
        public static GameObject FindGameObjectWithTag(string tag)
            => Lifecycle.Roots().SelectMany(r => r.Descendants(false)).FirstOrDefault(g => g.tag == tag);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
