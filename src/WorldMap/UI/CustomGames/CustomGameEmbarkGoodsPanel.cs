/*
 * Lists the configured embark goods as editable slots and collects them back. GetEmbarkGoods reads
 * each active slot's Good through GetGood instead of reading the panel's own list. SetLayout
 * replaces the list with a copy of the one given and redraws the slots.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameEmbarkGoodsPanel : MB
    {
        [SerializeField] private GridLayout layout;
        [SerializeField] private List<CustomGameEmbarkGoodSlot> slots;

        private List<Good> goods;

        public void SetUp()
        {
            CreateDefaultGoods();
            SetUpSlots();
        }

        private void CreateDefaultGoods()
        {
            goods = Settings.customGameConfig.embarkGoods.ToGoodsList();
        }

        private void SetUpSlots()
        {
            int index = 0;

            foreach (Good good in goods)
            {
                // Slots are reused by index or created when missing.
                this.GetOrCreate(slots, index++).SetUp(good);
            }

            layout.Rebuild(slots, index);
            this.HideRest(slots, index);
        }

        public List<Good> GetEmbarkGoods()
        {
            // Only active slots count, because HideRest hides slots left over from a longer
            // earlier list.
            return slots
                .Where(s => s.ActiveSelf)
                .Select(s => s.GetGood())
                .ToList();
        }

        public void SetLayout(List<Good> goods)
        {
            this.goods = goods.ToList();
            SetUpSlots();
        }

        private void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(layout, out layout, "Slots");
        }
    }
}
