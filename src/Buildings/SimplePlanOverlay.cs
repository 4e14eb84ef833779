/*
 * Plan overlay that marks empty fields of one configured type in the initial colour and unmarks
 * all others. It restores that marking on tiles the base overlay clears from the previous frame.
 */
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings {
public class SimplePlanOverlay : BuildingPlanOverlay {

    [SerializeField]
    FieldType highlight = FieldType.None;

    [SerializeField]
    Color initialColor = new Color(1f, 0.75f, 0f, 1);

    public void Show(Building building) {
        SetUp(building);
        HighlightInitialFields();
    }

    void HighlightInitialFields() {
        foreach (Field field in GameMB.MapService.Fields.objects) {
            if (HighlightedType(field)) {
                field.Mark(initialColor, false);
            } else {
                field.UnMark();
            }
        }
    }

    protected override void HideLastFrameTile(int x, int y) {
        if (!HighlightedType(x, y)) {
            GetField(x, y).UnMark();
            return;
        }
        RestoreInitialHighlight(x, y);
    }

    void RestoreInitialHighlight(int x, int y) {
        GetField(x, y).Mark(initialColor, false);
    }

    bool HighlightedType(int x, int y) => HighlightedType(GetField(x, y));

    bool HighlightedType(Field field) {
        // With highlight left at None, no field qualifies, so every tile is only unmarked.
        if (highlight == FieldType.None ) { return false; }
        return field.Type == highlight && GameMB.ConstructionService.IsGridEmpty(field.X, field.Y);
    }
}
}
