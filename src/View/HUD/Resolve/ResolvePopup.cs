/*
 * A popup listing one RacesNeedSlot per need family from the needs matrix. At Start it wires the
 * hide button and subscribes to resolve popup requests. Each request rebuilds every slot from
 * current values before animating in, so the popup reflects the state at the moment it opens.
 */
using System.Collections.Generic;
using Rendania.Model.Configs;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Resolve {

public class ResolvePopup : Popup {

    [SerializeField] Button hideButton;
    [SerializeField] List<RacesNeedSlot> slots;

    protected override void Start() {
        base.Start();
        StartButtons();
        PrepareToShow();
    }

    void StartButtons() {
        hideButton.OnClickAsObservable().Subscribe(Hide).AddTo(this);
    }

    void PrepareToShow() {
        GameMB.GameBlackboardService.ResolvePopupRequested.Subscribe(Show).AddTo(this);
    }

    void Show() {
        SetUpSlots();
        AnimateShow();
    }

    /// <summary>
    /// Fills slots in needs-matrix order and passes the rest to HideRest.
    /// </summary>
    void SetUpSlots() {
        var count = 0;
        foreach (var family in Settings.needsConfig.needsMatrix) {
            GetOrCreate(slots, count++).SetUp(family);
        }

        HideRest(slots, count);
    }

    protected override GameObject GetMainParent() {
        return content.gameObject;
    }
    
    protected override void EditorSetUp() {
        base.EditorSetUp();
        EnsureComponent(hideButton, out hideButton, "Content/HideButton");
        EnsureArray(slots, out slots);
    }

}

}
