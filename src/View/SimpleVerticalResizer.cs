/*
 * Turns a slot count into lines, as SimpleHorizontalResizer does, and sets the target rect's
 * height from them. The height is floored at minHeight when that is positive, and
 * extraHeightForEmpty is added when there are no lines.
 */
using UnityEngine;

namespace Rendania.View
{
public class SimpleVerticalResizer : MB
{
    [SerializeField] float baseHeight = 20f;
    [SerializeField] float heightPerSlot = 100f;
    [SerializeField] float slotsSpacing = 5f;
    [SerializeField] float extraHeightForEmpty = 0;
    public float minHeight;
    [SerializeField] int perLine = 1;
    [SerializeField] RectTransform targetRect;

    public void Resize(int activeSlots)
    {
        Resize(activeSlots, perLine);
    }

    public void Resize(int activeSlots, int perLine)
    {
        // With defaults and perLine 1, 3 slots give 20 + 300 + 10 = 330, while 0 slots give 20
        // plus extraHeightForEmpty.
        var rowOrColumnAmount = Mathf.CeilToInt(activeSlots / (float)perLine);
        ResizeLines(rowOrColumnAmount);
    }

    void ResizeLines(int activeSlots)
    {
        targetRect.SetHeight(Clamp(CalculateSlotsHeight(activeSlots)));
    }

    float Clamp(float height)
    {
        if (minHeight <= 0) return height;
        return Mathf.Max(height, minHeight);
    }

    float CalculateSlotsHeight(int activeSlots)
    {
        return baseHeight +
               activeSlots * heightPerSlot +
               slotsSpacing * Mathf.Max(0, activeSlots - 1) + GetEmptyOffset(activeSlots);
    }

    float GetEmptyOffset(int activeSlots)
    {
        // With zero lines the height is otherwise just baseHeight, as the spacing term is clamped
        // at zero.
        return activeSlots == 0 ? extraHeightForEmpty : 0;
    }

    public void SetBaseHeight(float baseHeight)
    {
        this.baseHeight = baseHeight;
    }

    /// <summary>
    /// Same resize, followed by SetAsDirty.
    /// </summary>
    public void EditorResize(int activeSlots)
    {
        Resize(activeSlots);
        SetAsDirty();
    }

    public void EditorResize(int activeSlots, int perLine)
    {
        Resize(activeSlots, perLine);
        SetAsDirty();
    }

    void Reset() => EnsureComponent(targetRect, out targetRect);
}
}
