/*
 * When shown, marks every free field of the configured type in initialColor. Each frame, fields
 * under the previous footprint return to that mark, or are unmarked if not free. Free means the
 * type matches, the map field is empty and it is not a glade.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
  public class FarmfieldPlanOverlay : BuildingPlanOverlay
  {
    [SerializeField] private Color initialColor;
    [SerializeField] private FieldType initialHighlight;

    public void Show(Farmfield farmfield)
    {
      SetUp(farmfield);
      HighlightInitialFields();
    }

    private void HighlightInitialFields()
    {
      foreach (var tile in MapService.Fields.objects)
      {
        if (IsFreeGrass(tile))
        {
          tile.Mark(initialColor, true);
        }
        else
        {
          tile.UnMark();
        }
      }
    }

    protected override void HideLastFrameTile(int x, int y)
    {
      if (ShouldHideFromLastFrame(x, y))
      {
        GetField(x, y).UnMark();
        return;
      }

      // A still-free field gets its initial mark back after the footprint leaves it.
      RestoreInitialHighlight(x, y);
    }

    private void RestoreInitialHighlight(int x, int y)
    {
      GetField(x, y).Mark(initialColor, true);
    }

    private bool ShouldHideFromLastFrame(int x, int y) =>
      !IsFreeGrass(GetField(x, y));

    private bool IsFreeGrass(Rendania.View.Field field) =>
      field.Type == initialHighlight && MapService.IsFieldEmpty(field.X, field.Y) && !GladesService.IsGlade(field.Pos);
  }
}
