/*
 * Shows a narrative branch as a list of choice slots. SetUp fills the slots only with choices
 * whose CanExecute is true, fetching slots in order through GetOrCreate and hiding the rest, then
 * rebuilds the vertical layout. Picking a choice hides the panel and then executes that choice.
 */
using System.Collections.Generic;
using Rendania.Model.Narration;
using Rendania.View;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public class BranchPanel : WorldMB {

    [SerializeField]
    private VerticalLayout layout;
    [SerializeField]
    private List<ChoiceSlot> slots;

    private BranchModel model;

    public void SetUp(BranchModel model) {
        this.model = model;
        Activate();
        SetUpSlots();
        RebuildLayout();
    }

    private void SetUpSlots() {
        var i = 0;
        foreach (var choice in model.choices) {
            if (!choice.CanExecute()) {
                continue;
            }
            // i counts only the shown choices, so the visible slots stay contiguous even when
            // choices are skipped.
            this.GetOrCreate(slots, i++).SetUp(choice, OnPicked);
        }
        this.HideRest(slots, i);
    }

    private void RebuildLayout()
        => layout.Rebuild(slots);

    private void OnPicked(ChoiceModel choice) {
        Deactivate();
        choice.Execute();
    }

    public void Hide()
        => Deactivate();
    
    #region Editor
    private void EditorSetUp() {
        EnsureComponent(layout, out layout);
        EnsureArray(slots, out slots);
    }
    #endregion
}
}
