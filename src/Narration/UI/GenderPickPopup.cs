/*
 * Popup that lets the player pick a hand type. It opens when the world blackboard's gender-pick
 * request fires, filtered through WhenActive. Each slot stores its value into the narration meta
 * state and then hides the popup. Hiding by any route, including the hide button, requests the
 * home popup only once a value has been picked.
 */
using Rendania.View.Popups;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public class GenderPickPopup : Popup, IWorldObject {

    [SerializeField]
    private Button hideButton;
    [SerializeField]
    private GenderPickSlot[] slots;

    protected override void Start() {
        base.Start();
        StartButtons();
        PrepareForEvents();
    }

    private void StartButtons() {
        hideButton.AddCallback(Hide);
    }

    private void PrepareForEvents() {
        this.GetWorldBlackboardService().GenderPickPopupRequested
            .WhenActive(this)
            .Subscribe(_ => Show())
            .AddTo(this);
    }
    
    public void Show() {
        SetUpSlots();
        AnimateShow();
    }

    private void SetUpSlots() {
        foreach (var slot in slots) {
            // Slots are rewired on every Show, so each one always calls this popup's handler.
            slot.SetUp(OnSlotClicked);
        }
    }

    private void OnSlotClicked(int gender) {
        MB.MetaStateService.Narration.handType = gender;
        Hide();
    }
    
    public override void Hide() {
        base.Hide();
        // Closing without a pick leaves the player on the current screen instead of going on to
        // the home popup.
        if (IsGenderPicked()) {
            this.GetWorldBlackboardService().HomePopupRequested.OnNext();
        }
    }

    /// <summary>
    /// A negative handType means nothing has been chosen yet.
    /// </summary>
    private bool IsGenderPicked() => MB.MetaStateService.Narration.handType >= 0;

    protected override GameObject GetMainParent() => content.gameObject;

    #region Editor

    protected override void EditorSetUp() {
        base.EditorSetUp();
        EnsureArray(slots, out slots);
    }

    #endregion
}
}
