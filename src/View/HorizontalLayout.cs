/*
 * Lines up ISlot elements in a row by setting anchored x from a running width that grows by each
 * active element's width plus spacing. Rebuild feeds elements, optionally reversed, to
 * SetElementPosition, which skips inactive ones and returns the new running width. With centered
 * on, the reference width is the active elements' total instead of the parent's, so the group sits
 * in the middle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View
{
public class HorizontalLayout : MB
{
    public const string UndoAction = "Layout";

    [SerializeField] float offset;
    [SerializeField] float spacing;
    [SerializeField] bool useScale;
    [SerializeField] bool reverseArrangment;
    [SerializeField] bool centered;
    [SerializeField] bool leftToRight = true;
    [SerializeField] RectTransform parent;

    public void Rebuild<T>(IList<T> elements) where T : ISlot
    {
        float width = 0;

        for (int i = 0; i < elements.Count; i++)
        {
            var j = reverseArrangment ? elements.Count - 1 - i : i;
            width = SetElementPosition(elements[j], width, GetParentWidth(elements));
        }
    }

    public float SetElementPosition<T>(T element, float width, float parentWidth) where T : ISlot
    {
        if (!element.ActiveSelf)
            return width;

        var elementWidth = GetElementWidth(element);
        // The RectTransform is registered for undo under UndoAction before it is moved.
        RegisterForUndo(element.RectTransform, UndoAction);
        element.RectTransform.SetAnchoredX(GetXPos(width, elementWidth, parentWidth));

        width += elementWidth + spacing;
        return width;
    }

    public float SetElementPosition<T>(T element, float width) where T : ISlot =>
        SetElementPosition(element, width, parent.rect.width);

    float GetElementWidth<T>(T element) where T : ISlot =>
        element.GetRectSize().x * GetScaleFactor(element.RectTransform);

    float GetParentWidth<T>(IList<T> elements) where T : ISlot
    {
        if (!centered)
            return parent.rect.width;

        float width = 0;
        int amount = 0;
        foreach (var element in elements)
        {
            if (element.ActiveSelf)
            {
                width += GetElementWidth(element);
                amount++;
            }
        }

        // Gaps count only between elements: widths 100 and 80 with spacing 20 give 200.
        return width + (amount - 1) * spacing;
    }

    float GetScaleFactor(RectTransform rect)
    {
        if (!useScale) return 1;
        return rect.localScale.x;
    }

    /// <summary>
    /// With reference width 200 and widths 100 then 80, x is -50 then 60 left to right.
    /// </summary>
    float GetXPos(float width, float elementWidth, float parentSize) => leftToRight
        ? -parentSize / 2 + width + elementWidth / 2 + offset
        : parentSize / 2 - width - elementWidth / 2 + offset;

    void RebuildAll()
    {
        Rebuild(GetComponentsInChildren<ISlot>());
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
    }

    void Reset() => EnsureComponent(parent, out parent);
}
}
