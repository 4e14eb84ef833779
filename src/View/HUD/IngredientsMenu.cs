/*
 * A radial popup that edits one ingredient's alternatives in place. Each IngredientState gets a
 * slot on a circle around the target, and clicking a slot toggles or reprioritizes that state. The
 * menu closes on a right mouse press, a background click, the back action from BackableService, or
 * on disable. Every close runs the hideCallback given to Show, which the caller uses to refresh
 * itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rendania.Buildings;

namespace Rendania.View.HUD
{
    public class IngredientsMenu : Tooltip, IBackable
    {
        [SerializeField] private float slotsRadius = 80;
        [SerializeField] private Button backgroundButton;
        [SerializeField] private List<IngredientsMenuSlot> slots;

        private IngredientState[] ingredients;
        private Action hideCallback;

        private void Start()
        {
            backgroundButton.AddCallback(Hide);
        }

        public void Show(RectTransform target, IngredientState[] ingredients, Action hideCallback)
        {
            this.ingredients = ingredients;
            this.hideCallback = hideCallback;

            SetUpSlots();

            AnimateShow(target);
        }

        private void SetUpSlots()
        {
            int i = 0;
            foreach (var state in ingredients)
            {
                // The same i positions the slot on the circle and is then incremented, so HideRest
                // receives the count of used slots.
                SetUpSlot(this.GetOrCreate(slots, i), state, i++);
            }

            this.HideRest(slots, i);
        }

        private void SetUpSlot(IngredientsMenuSlot slot, IngredientState ing, int index)
        {
            slot.SetUp(ing, OnIngredientClicked);
            slot.GetRectTransform().anchoredPosition = GetPositionFor(index, ingredients.Length);
        }

        private Vector2 GetPositionFor(int index, int maxSlots)
        {
            // Slots start at the top and go clockwise at even spacing. With 4 ingredients, index 1
            // has angle pi/2, giving (1, 0) times the radius, which is directly to the right.
            var angle = index * Mathf.PI * 2 / maxSlots;
            return new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * slotsRadius;
        }

        private void Update()
        {
            if (MB.InputService.GetMouseButtonDownRaw(1))
                Hide();
        }

        private void OnIngredientClicked(IngredientState state)
        {
            if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
            {
                // A modifier click cycles the priority 0, 1, 2, 3 and back to 0, and always marks
                // the state allowed; for example, priority 3 becomes 4 and then 0.
                state.priority++;
                state.priority %= 4;
                state.allowed = true;
            }
            else
            {
                // A plain click only toggles allowed and leaves the priority as it is.
                state.allowed = !state.allowed;
            }
        }

        private void OnEnable()
        {
            MB.BackableService.Register(this);
        }

        private void OnDisable()
        {
            MB.BackableService.Unregister(this);
            // A disable also counts as a close, so the hide callback still runs.
            Hide();
        }

        void IBackable.Back()
        {
            Hide();
        }

        private void Hide()
        {
            // Requires a hideCallback, so Show must have run before any close path is taken.
            hideCallback.Invoke();
            SetActive(false);
        }

        protected override float GetShowDelay()
        {
            return MB.Settings.tooltipsConfig.goodsMenuDelay;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureArray(slots, out slots, null, 0);
            this.EnsureComponent(backgroundButton, out backgroundButton, "InputBG", 0);
        }
    }
}
