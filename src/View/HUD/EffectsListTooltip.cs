/*
 * A tooltip that shows a header and a row of effect slots filled from the given effects, sizes the
 * row, and then animates in beside the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD {
    public class EffectsListTooltip : Tooltip {

        [SerializeField] TMP_Text headerText;
        [SerializeField] SimpleHorizontalResizer resizer;
        [SerializeField] List<EffectSlot> slots;

        public void Show(RectTransform target, string header, IEnumerable<EffectModel> effects,
            TooltipSettings tooltipSettings) {
            SetUpHeader(header);
            SetUpEffects(slots, effects);
            // The resizer receives the number of effects, not the number of slot objects, and the
            // effects sequence is enumerated again here after the slots are filled.
            SetUpSize(effects.Count());
            AnimateShow(target, tooltipSettings);
        }

        void SetUpSize(int slots) {
            resizer.Resize(slots);
        }

        void SetUpHeader(string header) {
            headerText.text = header;
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(headerText, out headerText, "Header");
            this.EnsureComponent(resizer, out resizer, "Slots");
            this.EnsureArray(slots, out slots);
            SetActive(false);
        }
    }
}
