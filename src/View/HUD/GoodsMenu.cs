/*
 * Runs a radial pick menu that places one slot per good evenly around a circle and then waits for
 * a click. A left click on an allowed hovered slot reports its good through the callback and
 * closes the menu. A left click on a locked good plays a fail sound and keeps the menu open. A
 * left click outside every slot, or any right click, closes the menu. While enabled, the menu is
 * registered with the back service, so a back action also closes it. Goods whose names are in
 * lockedPicks are shown but cannot be chosen.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class GoodsMenu : Tooltip, IBackable
    {
        [SerializeField]
        private float slotsRadius = 80;
        [SerializeField]
        private List<GoodsMenuSlot> slots;
        private Action<GoodRef> onGoodPicked;
        private HashSet<string> lockedPicks;

        public void Show(
            RectTransform target,
            IList<GoodRef> goods,
            HashSet<string> lockedPicks,
            Action<GoodRef> onGoodPicked
        )
        {
            this.onGoodPicked = onGoodPicked;
            this.lockedPicks = lockedPicks;
            SetUpSlots(goods);
            AnimateShow(target);
        }

        private void SetUpSlots(IList<GoodRef> goods)
        {
            int i = 0;
            foreach (var good in goods)
            {
                SetUpSlot(
                    this.GetOrCreate(slots, i),
                    good,
                    i++,
                    goods.Count
                );
            }

            this.HideRest(slots, i);
        }

        private void SetUpSlot(
            GoodsMenuSlot slot,
            GoodRef goodRef,
            int index,
            int maxSlots
        )
        {
            slot.SetUp(goodRef, CanBePicked(goodRef), GetShowDelay());
            slot.GetRectTransform().anchoredPosition = GetPositionFor(
                index,
                maxSlots
            );
        }

        private Vector2 GetPositionFor(int index, int maxSlots)
        {
            // The angle grows clockwise from the top, with sin giving x and cos giving y. For
            // example, with 4 goods and radius 80, index 0 sits at (0, 80), index 1 at (80, 0) and
            // index 2 at (0, -80).
            float angle = index * Mathf.PI * 2f / maxSlots;
            return new Vector2(
                Mathf.Sin(angle) * slotsRadius,
                Mathf.Cos(angle) * slotsRadius
            );
        }

        private void Update()
        {
            // Raw mouse input is polled every frame, so a click anywhere, on a slot or not, is
            // handled here rather than by the slots.
            if (MB.InputService.GetMouseButtonDownRaw(0))
                OnClicked();

            if (MB.InputService.GetMouseButtonDownRaw(1))
                Hide();
        }

        private void OnClicked()
        {
            var pick = GetCurrentPick();

            if (pick == null)
            {
                Hide();
                return;
            }

            if (!CanBePicked(pick))
            {
                PlayFailedClickSound();
                return;
            }

            onGoodPicked(GetCurrentPick());
            Hide();
        }

        private GoodRef GetCurrentPick()
        {
            // Returns the good of the first active slot under the pointer. Hidden leftover slots
            // are skipped, so their old hover state is ignored.
            foreach (var slot in slots)
                if (slot.ActiveInHierarchy && slot.IsPicked())
                    return slot.Good;

            return null;
        }

        private void OnEnable()
        {
            MB.BackableService.Register(this);
        }

        private void OnDisable()
        {
            MB.BackableService.Unregister(this);
            Hide();
        }

        void IBackable.Back()
        {
            Hide();
        }

        private void Hide()
        {
            SetActive(false);
        }

        private bool CanBePicked(GoodRef goodRef)
        {
            // A null set means nothing is locked. Goods are matched by name.
            return lockedPicks is null || !lockedPicks.Contains(goodRef.Name);
        }

        protected override float GetShowDelay()
        {
            return MB.Settings.tooltipsConfig.goodsMenuDelay;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureArray(ref slots);
        }
    }
}
