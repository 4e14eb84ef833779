/*
 * Hands out villager positions around an object from its AnimationHook entries, grouped by hook
 * type. Each type keeps a rotating index that starts at a random hook, so successive requests
 * spread villagers over different hooks. Only hooks inside the map and on traversable fields are
 * returned; otherwise the caller's fallback is.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.MapObjects
{
public class VillagersPositioner : GameMB
{
    [SerializeField] private AnimationHook[] hooks;

    private readonly Dictionary<AnimHookType, List<Transform>> cache = new Dictionary<AnimHookType, List<Transform>>(new AnimHookTypeComparer());
    private readonly Dictionary<AnimHookType, int>             indexes = new Dictionary<AnimHookType, int>(new AnimHookTypeComparer());

    private void Start()
    {
        // Without a controller the cache stays empty, so every request returns the fallback.
        if (Controller == null)
            return;

        PrepareCache();
    }

    private void PrepareCache()
    {
        foreach (AnimationHook hook in hooks)
        {
            if (!cache.ContainsKey(hook.type))
            {
                cache.Add(hook.type, new List<Transform>());
                indexes.Add(hook.type, 0);
            }

            cache[hook.type].Add(hook.transform);
        }

        foreach (AnimHookType type in cache.Keys)
        {
            // Each type gets a random starting hook.
            indexes[type] = Random.Range(0, cache[type].Count);
        }
    }

    public Transform GetHookFor(AnimHookType animType, Transform fallback)
    {
        if (!Contains(animType))
            return fallback;

        // At most one full turn: with three hooks and the index at 1, hooks 1, 2 and 0 are tried,
        // and the index keeps advancing for the next call.
        for (int i = 0; i < cache[animType].Count; i++)
        {
            Transform pos = GetHookFor(animType);
            if (IsReachable(pos))
                return pos;
        }

        return fallback;
    }

    private bool IsReachable(Transform hook)
    {
        return MapService.InBounds(hook.position)
            && MapService.IsTraversable(hook.position.ToGrid());
    }

    private Transform GetHookFor(AnimHookType animType)
    {
        return cache[animType][indexes[animType]++ % cache[animType].Count];
    }

    public bool Contains(AnimHookType animType)
    {
        return cache.ContainsKey(animType);
    }

    private void EditorSetUp()
    {
        this.EnsureArray(hooks, out hooks);
    }
}
}
