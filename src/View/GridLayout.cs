/*
 * Places ISlot elements on a grid of fixed-size cells around the center by setting
 * anchoredPosition, and can resize a target rect to fit. Rebuild derives the row count and
 * elements per row from the active count, then fills rows in order using GetXPos and GetYPos. The
 * type field decides whether amount is the row count (Rows) or the elements per row (Columns).
 */
using System.Linq;
using Rendania.View;
using UnityEngine;

namespace Rendania.View
{
/// <summary>
/// Changing layout:
/// <para>Left/right (first) - order in row (left to right / right to left)</para>
/// <para>Up/down (second) - row order (first line is up / bottom lines are up)</para>
/// </summary>
public class GridLayout : MB
{
    public enum GridType
    {
        Rows,
        Columns
    }

    [SerializeField] GridType type;
    [SerializeField] int amount = 2;
    [SerializeField] Vector2 offset;
    [SerializeField] Vector2 spacing;
    [SerializeField] Vector2 cellSize;
    [Header("Resizing")]
    [SerializeField] bool resize;
    [SerializeField] RectTransform resizeTarget;
    [SerializeField] Vector2 resizePadding;
    [SerializeField] Vector2 minSize;

    [Header("Direction")]
    [SerializeField] bool centered = true;
    [SerializeField] bool verticallyCentered = true;
    [SerializeField] bool topToBottom = true;
    [SerializeField] bool leftToRight = true;

    /// <summary>
    /// Centered always forces left-to-right order, whatever leftToRight says.
    /// </summary>
    bool LeftToRight => centered || leftToRight;

    public void Rebuild<T>(System.Collections.Generic.IEnumerable<T> elements) where T : ISlot =>
        Rebuild(elements, elements.Count(e => e.ActiveSelf));

    /// <summary>
    /// Positions the first activeElements entries in enumeration order, by index, without checking
    /// ActiveSelf.
    /// </summary>
    public void Rebuild<T>(System.Collections.Generic.IEnumerable<T> elements, int activeElements)
        where T : ISlot
    {
        // Rows with amount 3 and 1 element give 1 row; Columns with amount 2 and 5 elements give 3
        // rows.
        var actualRows = Mathf.Min(activeElements, GetRowsAmount(activeElements));
        var elementsPerRow = GetElementsPerRow(activeElements, actualRows);
        var layoutSize = new Vector2(
            cellSize.x * elementsPerRow + spacing.x * (elementsPerRow - 1),
            GetYSize(actualRows)
        );

        int rowIndex = 0,
            elementIndex = 0;
        while (rowIndex < actualRows)
        {
            var y = GetYPos(layoutSize, rowIndex, actualRows);
            // When centered, a short last row gets its own narrower width: 5 elements at 3 per row
            // leave 2, centered on their own.
            var actualInRow = GetActualInRow(activeElements, elementsPerRow, elementIndex);
            var actualRowWidth = cellSize.x * actualInRow + spacing.x * (actualInRow - 1);

            int posInRow = 0;
            while (posInRow < elementsPerRow && elementIndex < activeElements)
            {
                var x = GetXPos(actualRowWidth, posInRow, elementsPerRow);

                elements.ElementAt(elementIndex++).RectTransform.anchoredPosition = new Vector2(x, y);
                posInRow++;
            }

            rowIndex++;
        }

        // With verticallyCentered off, the height used here is this rect's own height.
        if (resize)
            resizeTarget.sizeDelta = GetSize(layoutSize);
    }

    float GetYSize(int actualRows) => !verticallyCentered
        ? RectTransform.rect.height
        : cellSize.y * actualRows + spacing.y * (actualRows - 1);

    float GetXPos(float actualRowWidth, int index, int perRow)
    {
        index = LeftToRight ? index : perRow - index - 1;
        // Cell 100, spacing 10, 3 per row: width 320, so x is -110, 0 and 110 before offset.x.
        return -actualRowWidth / 2 + spacing.x * index + cellSize.x * index + cellSize.x / 2 + offset.x;
    }

    float GetYPos(Vector2 size, int rowIndex, int actualRows)
    {
        rowIndex = topToBottom ? rowIndex : actualRows - rowIndex - 1;
        // Cell height 100, spacing 10, 2 rows: height 210, so y is 55 and -55 before offset.y.
        return size.y / 2 - spacing.y * rowIndex - cellSize.y * rowIndex - cellSize.y / 2 + offset.y;
    }

    /// <summary>
    /// The third argument is the running element index, so this is the count still unplaced, capped
    /// at perRow.
    /// </summary>
    int GetActualInRow(int activeElements, int perRow, int rowIndex) =>
        centered ? Mathf.Min(perRow, activeElements - rowIndex) : perRow;

    /// <summary>
    /// Centered, or Rows mode, spreads elements evenly over rows: 5 over 2 rows gives 3 per row;
    /// otherwise amount is used as-is.
    /// </summary>
    int GetElementsPerRow(int activeElements, int actualRows) =>
        centered || type == GridType.Rows ? Mathf.CeilToInt(activeElements / (float)actualRows) : amount;

    /// <summary>
    /// Padding is added first; each minSize axis applies only when it is above zero.
    /// </summary>
    Vector2 GetSize(Vector2 size)
    {
        size += resizePadding;
        return new Vector2(
            minSize.x > 0 ? Mathf.Max(minSize.x, size.x) : size.x,
            minSize.y > 0 ? Mathf.Max(minSize.y, size.y) : size.y
        );
    }

    int GetRowsAmount(int activeElements) => type == GridType.Rows ? amount : Mathf.CeilToInt(activeElements / (float)amount);


    public void SetYResizePadding(float y)
    {
        resizePadding = new Vector2(resizePadding.x, y);
    }

    public void SetXResizePadding(float x)
    {
        resizePadding = new Vector2(x, resizePadding.y);
    }

    public void SetAmount(int amount)
    {
        this.amount = amount;
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default.
    /// </summary>
    void Rebuild() => Rebuild(GetComponentsInChildren<ISlot>());
}
}
