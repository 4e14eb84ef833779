/*
 * Lists every alternative of an ingredient in a row of GoodSlots, dimming those not allowed, and
 * resizes the row to the alternative count before the show animation. Slots are reused by index,
 * GetOrCreate supplies any extra ones, and HideRest hides those past the last used index.
 */
using System.Collections.Generic;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.View.HUD
{
    public class IngredientsListTooltip : Tooltip
    {
        [SerializeField] private SimpleHorizontalResizer resizer;
        [SerializeField] private List<GoodSlot> slots;

        private IngredientState[] state;

        public void Show(RectTransform target, IngredientState[] state)
        {
            this.state = state;

            SetUpSlots();
            SetUpSize();

            AnimateShow(target);
        }

        private void SetUpSlots()
        {
            int i = 0;
            foreach (var state in state)
            {
                SetUpSlot(this.GetOrCreate(slots, i++), state);
            }

            this.HideRest(slots, i);
        }

        private void SetUpSlot(GoodSlot goodSlot, IngredientState ingredient)
        {
            goodSlot.SetUp(ingredient.good);
            goodSlot.SetDimmed(!ingredient.allowed);
        }

        private void SetUpSize()
        {
            resizer.Resize(state.Length);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(resizer, out resizer, "Slots", 0);
            EnsureArray(slots, out slots, null, 0);
            // The prefab is left inactive so the tooltip starts hidden.
            SetActive(false);
        }
    }
}
