/*
 * Lists cycle effects to choose from. Show stores the options and the pick callback, fills one
 * pick slot per option and opens the popup, with or without animation. A pick is logged and handed
 * to the callback. The popup does not close itself on a pick, which leaves that to the caller,
 * while the close button hides it.
 */
using Rendania.Model.Meta;
using Rendania.View.Popups;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.World.HUD {

    public class CycleEffectsPickPopup : Popup {

        [SerializeField] Button closeButton;
        [SerializeField] List<CycleEffectsPickSlot> slots;

        IList<CycleEffectModel> options;
        Action<CycleEffectModel> callback;

        protected override void Start() {
            base.Start();

            StartButton();
        }

        void StartButton() {
            closeButton.AddCallback(Hide);
        }

        public void Show(IList<CycleEffectModel> options, Action<CycleEffectModel> callback, bool animateShow) {
            this.options = options;
            this.callback = callback;

            SetUpSlots();
            AnimateShow(animateShow);
        }

        void SetUpSlots() {
            int i = 0;
            foreach (var cycleEffect in options) {
                // i goes to GetOrCreate before the increment, so the slot and its index match:
                // three options fill slots 0 to 2 with indices 0 to 2, and HideRest then hides the
                // slots from 3 on.
                this.GetOrCreate(slots, i).SetUp(cycleEffect, i++, OnEffectPicked);
            }

            this.HideRest(slots, i);
        }

        void OnEffectPicked(CycleEffectModel cycleEffect) {
            Log.Info($"[WM] Cycle Effect picked {cycleEffect.Name}");
            callback(cycleEffect);
        }

        protected override GameObject GetMainParent() => content.gameObject;

        #region Editor

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(closeButton, out closeButton, "Content/HideButton");
            this.EnsureArray(slots, out slots);
        }

        #endregion
    }
}
