/*
 * Shows its button only while modifier rewards wait to be collected; a click publishes the request
 * that opens the reward pick popup.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.World.HUD {

    public class ModifiersRewardsPopupButton : WorldMB {
        [SerializeField] Button button;

        void Start() {
            StartButtons();
            SetUpUpdate(SelfUpdate);
        }

        void StartButtons() {
            button.AddCallback(OnClick);
        }

        void SelfUpdate() {
            // Visibility is polled from the collection count on each update, so it follows changes
            // made anywhere.
            button.SetActive(HasAnyRewardsToCollect());
        }

        bool HasAnyRewardsToCollect() {
            return WorldMB.WorldStateService.Cycle.modifierRewardsToCollect > 0;
        }

        void OnClick() {
            WorldBlackboardService.ModifiersRewardsPopupRequested.OnNext(Unit.Default);
        }

        #region Editor

        void EditorSetUp() {
            this.EnsureComponent(button, out button, "Button");
        }

        #endregion
    }
}
