using UnityEngine;

public static class MonobehaviourExtensions
{
    public static bool IsSame(this MonoBehaviour mb, System.Object obj)
    {
        // The object cast skips Unity's overloaded ==, so this compares references only.
        return (object)mb == obj;
    }
}
