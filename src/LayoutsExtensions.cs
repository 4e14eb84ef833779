/*
 * Forces Unity UI layout groups to recalculate immediately instead of waiting for the next layout
 * pass.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LayoutsExtensions
{
    public static void ForceRebuild(this LayoutGroup layout)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
    }
    
    public static void ForceRebuild(this LayoutGroup[] layouts)
    {
        // Rebuilds in reverse order, starting with the last element of the array.
        for (var i = layouts.Length - 1; i >= 0; --i)
            LayoutRebuilder.ForceRebuildLayoutImmediate(layouts[i].transform as RectTransform);
    }
}
