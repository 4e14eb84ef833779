/*
 * Extends the placement overlay for farms with a work-area view. Show first tints every free field
 * of the configured type across the map in initialColor. Each tick, OnUpdate restores the previous
 * area rectangle to initialColor and recolors the current one, which is the footprint extended by
 * the farm's area size on each side. Fields in the area get inAreaColor when the farm can be
 * placed, and initialColor when it cannot. Only free fields of the configured type are ever
 * recolored by the area logic.
 */
using Rendania.Model;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings
{
  public class FarmPlanOverlay : BuildingPlanOverlay
  {
    [SerializeField] private Color initialColor;
    [SerializeField] private Color inAreaColor;
    /// <summary>
    /// The field type that counts as eligible ground for the initial and area marks.
    /// </summary>
    [SerializeField] private FieldType initialHighlight;

    private Farm farm;
    private RectInt lastFrameAreaRect;

    private Vector2Int WorkArea => farm.GetAreaSize();

    public void Show(Farm farm)
    {
      this.farm = farm;
      SetUp(farm);
      HighlightInitialFields();
    }

    private void HighlightInitialFields()
    {
      foreach (var tile in MapService.Fields.objects)
      {
        if (IsFreeGrass(tile))
        {
          tile.Mark(initialColor, false);
        }
        else
        {
          tile.UnMark();
        }
      }
    }

    protected override void OnUpdate()
    {
      UpdateArea();
    }

    /// <summary>
    /// Free fields are left alone here, because the area logic owns their color.
    /// </summary>
    protected override void HideLastFrameTile(int x, int y)
    {
      if (!IsFreeGrass(x, y))
      {
        GetField(x, y).UnMark();
      }
    }

    private void UpdateArea()
    {
      HideLastFrameAreaTiles(lastFrameAreaRect);
      // For example, a farm at (10,10) with size (2,2) and area (3,3) gives x 7, y 7, width 8 and
      // height 8, covering fields 7 through 14 on each axis.
      var areaRect = new RectInt(
        x: Field.x - WorkArea.x,
        y: Field.y - WorkArea.y,
        width: Size.x + WorkArea.x * 2,
        height: Size.y + WorkArea.y * 2);
      for (var x = areaRect.x; x < areaRect.x + areaRect.width; x++)
      {
        for (var y = areaRect.y; y < areaRect.y + areaRect.height; y++)
        {
          UpdateAreaField(x, y);
        }
      }
      lastFrameAreaRect = areaRect;
    }

    private void UpdateAreaField(int x, int y)
    {
      if (!IsFreeGrass(x, y))
      {
        return;
      }

      // Placement is rechecked for every free field in the area, not once per frame.
      UpdateAreaTile(x, y, ConstructionService.CanPlaceOnGrid(farm));
    }

    private void UpdateAreaTile(int x, int y, bool isAvailable)
    {
      var color = isAvailable ? inAreaColor : initialColor;
      MapService.Fields.Get(x, y).Mark(color, false);
    }

    private void HideLastFrameAreaTiles(RectInt rect)
    {
      for (var x = rect.x; x < rect.x + rect.width; x++)
      {
        for (var y = rect.y; y < rect.y + rect.height; y++)
        {
          RestoreAreaField(x, y);
        }
      }
    }

    private void RestoreAreaField(int x, int y)
    {
      if (!IsFreeGrass(x, y))
      {
        return;
      }

      GetField(x, y).Mark(initialColor, false);
    }

    /// <summary>
    /// The bounds test runs first, so area cells beyond the map edge are skipped before GetField is
    /// called.
    /// </summary>
    private bool IsFreeGrass(int x, int y) =>
      IsInsideGraph(x, y) && IsFreeGrass(GetField(x, y));

    /// <summary>
    /// A field is free when its type matches and ConstructionService reports the grid there as
    /// empty.
    /// </summary>
    private bool IsFreeGrass(Rendania.View.Field field) =>
      field.Type == initialHighlight && ConstructionService.IsGridEmpty(field.X, field.Y);
  }
}
