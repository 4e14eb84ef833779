/*
 * Plan overlay for placing a mine. It marks every field holding free ore this mine can gather in
 * the initial colour and unmarks the others, then asks the ore service to highlight ore. Tiles the
 * base overlay clears from the previous frame go back to that initial marking, and hiding sends
 * the unhighlight request.
 */
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings {
public class MinePlanOverlay : BuildingPlanOverlay {

    [SerializeField]
    Color initialColor = new Color(1f, 0.75f, 0f, 1);

    Mine mine;

    public void Show(Mine mine) {
        // Must be assigned before the field checks below, since they read it.
        this.mine = mine;
        SetUp(mine);
        HighlightInitialFields();
        HighlightOre();
    }

    void HighlightInitialFields() {
        foreach (Field field in GameMB.MapService.Fields.objects) {
            if (IsCorrectFreeOre(field)) {
                field.Mark(initialColor, false);
            } else {
                field.UnMark();
            }
        }
    }

    protected override void HideLastFrameTile(int x, int y) {
        if (!IsCorrectFreeOre(x, y)) {
            GetField(x, y).UnMark();
            return;
        }
        RestoreInitialHighlight(x, y);
    }

    void RestoreInitialHighlight(int x, int y) {
        GetField(x, y).Mark(initialColor, false);
    }

    bool IsCorrectFreeOre(int x, int y) => IsCorrectFreeOre(GetField(x, y));

    /// <summary>
    /// A field qualifies when it has available ore, no construction on it, and ore the mine can
    /// gather.
    /// </summary>
    bool IsCorrectFreeOre(Field field) 
        => GameMB.OreService.HasAvailableOre(field.Pos) 
            && GameMB.ConstructionService.IsGridEmpty(field.X, field.Y) 
            && mine.CanGather(GameMB.OreService.GetOre(field.Pos).Model);

    protected override void OnHide() {
        UnhiglightOre();
    }

    void HighlightOre() {
        GameMB.OreService.OnHighlightRequested.OnNext(mine);
    }

    void UnhiglightOre() {
        GameMB.OreService.OnUnhiglightRequested.OnNext(mine);
    }
}
}
