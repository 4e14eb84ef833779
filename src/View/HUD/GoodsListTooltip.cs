/*
 * Shows a horizontal row of goods and dims every one except a picked good. The three Show
 * overloads convert a goods set or a reference array into a list of goods and then share one path:
 * store the list and the pick, fill the slots, resize the row to the count, then animate in. Slots
 * are reused by index, new ones are created when too few exist, and unused ones are hidden.
 */
using System.Collections.Generic;
using Rendania.Model;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class GoodsListTooltip : Tooltip
    {
        [SerializeField]
        private SimpleHorizontalResizer resizer;
        [SerializeField]
        private List<GoodSlot> slots;
        private IList<Good> goods;
        private Good picked;

        public void Show(RectTransform target, GoodsSet set, Good picked)
        {
            Show(target, set.goods, picked);
        }

        public void Show(RectTransform target, GoodRef[] goods, Good picked)
        {
            Show(target, goods.ToGoodsList(), picked);
        }

        public void Show(RectTransform target, IList<Good> goods, Good picked = default)
        {
            this.goods = goods;
            this.picked = picked;

            SetUpSlots();
            SetUpSize();
            AnimateShow(target);
        }

        private void SetUpSlots()
        {
            int i = 0;
            foreach (var good in goods)
                SetUpSlot(this.GetOrCreate(slots, i++), good);

            this.HideRest(slots, i);
        }

        private void SetUpSlot(GoodSlot goodSlot, Good good)
        {
            goodSlot.SetUp(good);
            // A slot is dimmed only when a pick exists and differs from its good. With no pick,
            // which is the default, every slot stays bright.
            goodSlot.SetDimmed(good != picked && !picked.IsNone());
        }

        private void SetUpSize()
        {
            // Sized from goods.Count, which matches the number of slots filled above.
            resizer.Resize(goods.Count);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(ref resizer, "Slots");
            this.EnsureArray(ref slots);
            SetActive(false);
        }
    }
}
