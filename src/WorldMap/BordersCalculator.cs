/*
 * Recomputes which edges of owned map fields show a border. Every field's borders are reset first.
 * Each taken field then shows a border on every cubic direction whose neighbour is missing from
 * its adjacent fields or is not friendly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.WorldMap {
  public class BordersCalculator {

    readonly Dictionary<Vector3Int, WorldField> fieldsMap;

    public BordersCalculator(Dictionary<Vector3Int, WorldField> fieldsMap) {
      this.fieldsMap = fieldsMap;
    }

    public void RecalculateBorders() {
      SwitchBorders();
    }

    // SWITCH BORDERS
    // -------------------------------------------------------------------

    void SwitchBorders() {
      // Borders are reset before the taken check. A field that is no longer taken therefore loses
      // the borders it showed before.
      foreach (var field in fieldsMap.Values) {
        field.ResetBorders();
        if (!IsTaken(field)) continue;
        foreach (var dir in Constants.CubicDirections) CheckDirection(field, dir);
      }
    }

    void CheckDirection(WorldField field, Vector3Int dir) {
      if (HasFriendlyFieldInDir(field, dir)) return;
      field.ShowBorderInDirection(dir);
    }

    /// <summary>
    /// A capital field counts as friendly even when it is not taken, so no border is drawn between
    /// a taken field and the capital.
    /// </summary>
    bool IsFriendly(WorldField neighbour) {
      if (neighbour.IsCapitalField()) return true;
      if (!IsTaken(neighbour)) return false;
      return true;
    }

    bool HasFriendlyFieldInDir(WorldField field, Vector3Int dir)
      => field.AdjacentFields.Find(neighbour => neighbour.CubicPos == field.CubicPos + dir && IsFriendly(neighbour)) != null;

    bool IsTaken(WorldField field)
      => field.State.taken;

  }
}
