using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Where EnsureComponent looks for, and adds, a component that is not set.
/// </summary>
public enum AddComponentAt
{
    Child
}

public static class MonobehaviourExtensions
{
    public static bool IsSame(this MonoBehaviour mb, System.Object obj)
    {
        // The object cast skips Unity's overloaded ==, so this compares references only.
        return (object)mb == obj;
    }

    /// <summary>
    /// The forms of BaseMB.EnsureComponent for any behaviour. A set value is kept; else the
    /// component is taken from the object at path below the ancestor parentsUp levels up, or from
    /// the first object called name below it, or below parent when that is given. With a
    /// defaultSiblingIndex of 0 or more, a missing object and component are created there, at that
    /// sibling index.
    /// </summary>
    public static void EnsureComponent<T>(
        this MonoBehaviour owner, T current, out T result, string path = null, int parentsUp = 0, string name = null,
        Transform parent = null, int defaultSiblingIndex = -1
    )
        where T : Component
    {
        if (current != null)
        {
            result = current;
            return;
        }

        var go = FindGameObject(owner, path, parentsUp, name, parent, defaultSiblingIndex);
        result = go == null ? null : go.GetComponent<T>();

        if (result == null && go != null && defaultSiblingIndex >= 0)
            result = go.AddComponent<T>();

        if (result == null)
            Debug.LogWarning("Can't ensure component for " + owner.name + " of type " + typeof(T).Name);
    }

    public static void EnsureComponent<T>(
        this MonoBehaviour owner, ref T field, string path = null, int parentsUp = 0, string name = null
    )
        where T : Component
    {
        EnsureComponent(owner, field, out field, path, parentsUp, name);
    }

    /// <summary>
    /// Always looks the component up, whatever the field held.
    /// </summary>
    public static void EnsureComponent<T>(this MonoBehaviour owner, out T result, string path = null, int parentsUp = 0)
        where T : Component
    {
        EnsureComponent(owner, null, out result, path, parentsUp);
    }

    /// <summary>
    /// Child: the first such component on an object below the owner, else one added on a new child
    /// object.
    /// </summary>
    public static void EnsureComponent<T>(this MonoBehaviour owner, T current, out T result, AddComponentAt at)
        where T : Component
    {
        result = current != null ? current : GetComponentsBelow<T>(owner.gameObject).FirstOrDefault();

        if (result != null)
            return;

        var child = new GameObject(typeof(T).Name);
        child.transform.SetParent(owner.transform, false);
        result = child.AddComponent<T>();
    }

    /// <summary>
    /// The forms of BaseMB.EnsureArray for any behaviour. The array is always rebuilt from the
    /// components below the object at path (inactive ones too, the object's own left out), keeping
    /// only those whose object's name holds searchKey when that is given.
    /// </summary>
    public static void EnsureArray<T>(
        this MonoBehaviour owner, T[] current, out T[] result, string path = null, int parentsUp = 0,
        string searchKey = null, int defaultSiblingIndex = -1
    )
        where T : Component
    {
        var go = FindGameObject(owner, path, parentsUp, null, null, defaultSiblingIndex);

        result = go == null
            ? new T[0]
            : GetComponentsBelow<T>(go).Where(c => searchKey == null || c.name.Contains(searchKey)).ToArray();
    }

    public static void EnsureArray<T>(this MonoBehaviour owner, ref T[] field, string path = null, int parentsUp = 0)
        where T : Component
    {
        EnsureArray(owner, field, out field, path, parentsUp);
    }

    public static void EnsureArray<T>(this MonoBehaviour owner, ref List<T> field, string path = null, int parentsUp = 0)
        where T : Component
    {
        EnsureArray(owner, (T[])null, out var array, path, parentsUp);
        field = array.ToList();
    }

    public static void EnsureArray<T>(this MonoBehaviour owner, out T[] result, string path = null)
        where T : Component
    {
        EnsureArray(owner, null, out result, path);
    }

    public static void EnsureArray<T>(this MonoBehaviour owner, out List<T> result, string path = null)
        where T : Component
    {
        EnsureArray(owner, (T[])null, out var array, path);
        result = array.ToList();
    }

    static IEnumerable<T> GetComponentsBelow<T>(GameObject go) where T : Component
    {
        return go.GetComponentsInChildren<T>(true).Where(c => c.gameObject != go);
    }

    /// <summary>
    /// Null, with a warning, when nothing is found and nothing is to be created.
    /// </summary>
    static GameObject FindGameObject(
        MonoBehaviour owner, string path, int parentsUp, string name, Transform parent, int defaultSiblingIndex
    )
    {
        var root = parent != null ? parent : owner.transform;

        for (var i = 0; i < parentsUp && root != null; i++)
            root = root.parent;

        // Going past the scene root finds nothing.
        var found = root == null ? null
            : name != null ? root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name)
            : path == null ? root : root.Find(path);

        if (found == null && root != null && defaultSiblingIndex >= 0)
        {
            var slash = path.LastIndexOf('/');
            found = new GameObject(path.Substring(slash + 1)).transform;
            found.SetParent(slash < 0 ? root : root.Find(path.Substring(0, slash)), false);
            found.SetSiblingIndex(defaultSiblingIndex);
        }

        if (found == null)
            Debug.LogWarning($"Can't find game object at {path ?? name} with {parentsUp} parents up");

        return found == null ? null : found.gameObject;
    }
}
