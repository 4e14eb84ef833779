/*
 * Stacks the active list elements downward, keeping x, with no spacing: top padding 10 and heights
 * 40 and 30 give y of -10 and -50.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View
{
public static class LayoutElementsContainerExtensions
{
    public static void RebuildLayout<T>(this IList<T> list, float topPadding) where T : ISlot
    {
        float height = -topPadding;
        foreach (var ele in list)
        {
            if (!ele.ActiveSelf) continue;

            ele.RectTransform.anchoredPosition = new Vector2(ele.RectTransform.anchoredPosition.x, height);

            height -= ele.GetRectSize().y;
        }
    }
}
}
