/*
 * Stacks ISlot elements vertically by setting each anchored y from a running height of scaled
 * heights plus spacing, measured from the top or bottom of the parent rect. Rebuild positions the
 * main list and then the additional slots with one running height, so additional slots always
 * follow the main ones. It can also set optionalResizeTarget, or its own rect, to the summed
 * heights before or after positioning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View
{
public class VerticalLayout : MB
{
    [SerializeField] float offset;
    [SerializeField] float spacing;
    [SerializeField] bool useScale;
    [SerializeField] bool reverseArrangment;
    [SerializeField] RectTransform parent;
    
    [Header("Resize")]
    [SerializeField] bool resize;
    [SerializeField] bool resizeBefore;
    [SerializeField] float resizeOffset;
    [SerializeField] RectTransform optionalResizeTarget;
    [SerializeField] bool topToBottom = true;

    public void Rebuild<T>(IList<T> elements, params ISlot[] additional) where T : ISlot
    {
        // Resizing first matters when the resized rect is the parent, since GetYPos reads
        // parent.rect.height.
        if (resizeBefore)
            Resize(elements, additional);

        float height = 0;

        for (int i = 0; i < elements.Count; i++)
        {
            // Reversal applies within each list separately.
            var j = reverseArrangment ? elements.Count - 1 - i : i;
            height = SetElementPosition(elements[j], height);
        }

        for (int i = 0; i < additional.Length; i++)
        {
            var j = reverseArrangment ? additional.Length - 1 - i : i;
            height = SetElementPosition(additional[j], height);
        }

        if (!resizeBefore)
            Resize(elements, additional);
    }

    void Resize<T>(IList<T> elements, params ISlot[] additional) where T : ISlot
    {
        if (!resize) return;

        Resize(SumHeights(elements, additional));
    }

    float SumHeights<T>(IList<T> elements, ISlot[] additionals) where T : ISlot
    {
        float sum = 0;

        foreach (var element in elements)
        {
            if (!element.ActiveSelf) continue;

            // Spacing is added after every active element and the last one is removed below:
            // heights 50 and 30 with spacing 10 sum to 90.
            sum += element.GetRectSize().y * GetScaleFactor(element.RectTransform) + spacing;
        }

        if (sum > 0)
            sum -= spacing;

        float addsum = 0;

        foreach (var additional in additionals)
        {
            if (!additional.ActiveSelf) continue;

            addsum += additional.GetRectSize().y * GetScaleFactor(additional.RectTransform) + spacing;
        }

        if (addsum > 0)
            addsum -= spacing;

        var res = sum + addsum;
        // resizeOffset is added only when something is active, so an empty layout gets height 0.
        if (res > 0)
            res += resizeOffset;

        return res;
    }

    public float SetElementPosition(ISlot element, float height)
    {
        if (!element.ActiveSelf)
            return height;
        var elementSize = element.GetRectSize().y * GetScaleFactor(element.RectTransform);

        element.RectTransform.SetAnchoredY(GetYPos(height, elementSize, parent.rect.height));

        height += elementSize + spacing;
        return height;
    }

    float GetScaleFactor(RectTransform rect)
    {
        if (!useScale) return 1;
        return rect.localScale.y;
    }

    /// <summary>
    /// Top to bottom with parent height 200, heights 50 then 30 with spacing 10 give y of 75 and
    /// 25.
    /// </summary>
    float GetYPos(float height, float elementheight, float parentSize) => topToBottom
        ? parentSize / 2 - height - elementheight / 2 + offset
        : -parentSize / 2 + height + elementheight / 2 + offset;

    public float GetSpacing()
    {
        return spacing;
    }

    /// <summary>
    /// Falls back to this object's own RectTransform when optionalResizeTarget is unset.
    /// </summary>
    void Resize(float height)
    {
        (optionalResizeTarget != null ? optionalResizeTarget : RectTransform).SetHeight(height);
    }

    public void SetResizeOffset(float resizeOffset)
    {
        this.resizeOffset = resizeOffset;
    }

    void RebuildAll()
    {
        Rebuild(GetComponentsInChildren<ISlot>());
        RegisterForUndo(gameObject, "Rebuild");
    }

    /// <summary>
    /// Use when parents are here as well 
    /// </summary>
    void RebuildFirstChildren()
    {
        // Only active direct children are collected, so ISlots nested deeper are not moved.
        var children = new List<ISlot>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i).GetComponent<ISlot>();
            if (child != null && child.ActiveSelf)
                children.Add(child);
        }

        Log.Info($"Rebuild {children.Count} elements");
        Rebuild(children);
        RegisterForUndo(gameObject, "Rebuild");
    }

    void Reset() => EnsureComponent(parent, out parent);
}
}
