/*
 * Equality comparer for AnimHookType dictionary keys that compares with == and hashes by the
 * type's integer value.
 */
using Rendania.View;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Rendania.MapObjects
{
public struct AnimHookTypeComparer : IEqualityComparer<AnimHookType>
{
    public bool Equals(AnimHookType x, AnimHookType y) => x == y;
    public int GetHashCode(AnimHookType obj) => (int)obj;
}
}
