/*
 * Lists the goods of a LockedGoodsCollection. It fills one GoodSlot per good whose amount is above
 * zero and rebuilds the list every frame in Update. showLockedGoods chooses between the
 * collection's full amount and its plain amount.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class SimpleBuildingStoragePanel: GameMB
    {
        [SerializeField] bool showLockedGoods = true;
        [SerializeField] List<GoodSlot> slots;

        LockedGoodsCollection collection;


        public void SetUp(LockedGoodsCollection collection)
        {
            this.collection = collection;
            // Fills the slots at once rather than waiting for the next frame.
            Update();
            SetActive(true);
        }


        void Update()
        {
            UpdateSlots();
        }


        void UpdateSlots()
        {
            var index = 0;
            foreach (var goodPair in collection.goods)
            {
                // Goods at zero or below are skipped and don't use up a slot index, so the shown
                // slots stay packed from index 0.
                if (GetAmount(goodPair.Key) <= 0)
                {
                    continue;
                }

                this.GetOrCreate(slots, index++)
                    .SetUp(new Good(goodPair.Key, GetAmount(goodPair.Key)));
            }

            // Slots beyond the number of goods shown are hidden.
            this.HideRest(slots, index);
        }


        int GetAmount(string good)
        {
            // When true, GetFullAmount is used; otherwise GetAmount is used.
            return showLockedGoods ? collection.GetFullAmount(good) : collection.GetAmount(good);
        }


        protected virtual void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
        }
    }
}
