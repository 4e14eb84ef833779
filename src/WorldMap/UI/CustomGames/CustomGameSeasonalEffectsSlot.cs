/*
 * One clickable seasonal effect tile in the manual list. SetUp stores the effect and a click
 * callback, hands the effect to the embedded static slot for display, and activates the tile. A
 * click runs the callback, which the seasonal effects panel sets to reopen its pick popup.
 * GetEffect returns the stored effect.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View;
using Rendania.View.UI;
using Rendania.WorldMap.UI.Popups;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames {
    public class CustomGameSeasonalEffectsSlot : MB, ISlot {

        [SerializeField] Button button;
        [SerializeField] StaticSeasonalEffectsSlot slot;

        SeasonalEffect effect;
        Action onClick;

        void Start() {
            button.AddCallback(OnClick);
        }

        /// <summary>
        /// Can be called again on a pooled tile. Both the effect and the callback are replaced each
        /// time.
        /// </summary>
        public void SetUp(SeasonalEffect effect, Action onClick) {
            this.effect = effect;
            this.onClick = onClick;
            SetUpMainSlot();
            SetActive(true);
        }

        void SetUpMainSlot() {
            slot.SetUp(effect);
        }

        void OnClick() {
            onClick();
        }

        public SeasonalEffect GetEffect() {
            return effect;
        }

        void EditorSetUp() {
            this.EnsureComponent(ref slot);
            this.EnsureComponent(ref button);
        }

    }

}
