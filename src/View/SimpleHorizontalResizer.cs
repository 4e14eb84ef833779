/*
 * Sets a target rect's width from a slot count. Slots become lines as the ceiling of slots over
 * perRow, then width is baseWidth plus widthPerSlot per line plus slotsSpacing between lines.
 */
using UnityEngine;

namespace Rendania.View
{
public class SimpleHorizontalResizer : MB
{
    [SerializeField] float baseWidth = 20f;
    [SerializeField] float widthPerSlot = 100f;
    [SerializeField] float slotsSpacing = 5f;
    public float minWidth;
    [SerializeField] int perLine = 1;
    [SerializeField] RectTransform targetRect;

 
    public void Resize(int activeSlots)
    {
        Resize(activeSlots, perLine);
    }

    public void Resize(int activeSlots, int perRow)
    {
        // With defaults, 5 slots at 2 per row give 3 lines and a width of 20 + 300 + 10 = 330.
        var rowOrColumnAmount = Mathf.CeilToInt(activeSlots / (float)perRow);
        ResizeLines(rowOrColumnAmount);
    }

    float Clamp(float width)
    {
        // A minWidth of zero or less disables the floor.
        if (minWidth <= 0) return width;
        return Mathf.Max(width, minWidth);
    }

    /// <summary>
    /// The parameter receives a line count, not a slot count.
    /// </summary>
    void ResizeLines(int activeSlots)
    {
        targetRect.SetWidth(Clamp(CalculateSlotsWidth(activeSlots)));
    }

    float CalculateSlotsWidth(int activeSlots)
    {
        return baseWidth + activeSlots * widthPerSlot + slotsSpacing * Mathf.Max(0, activeSlots - 1);
    }

    public void SetBaseWidth(float baseWidth)
    {
        this.baseWidth = baseWidth;
    }

    void Reset() => EnsureComponent(targetRect, out targetRect);
}
}
