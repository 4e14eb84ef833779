/*
 * Lists an institution's stored ingredients each frame, one slot per good with a positive amount,
 * and resizes the layout to the slot count. Each slot can send its good back to main storage
 * through OnGoodRemoved.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class InstitutionIngredientsStoragePanel : GameMB
    {
        [Header("Settings")]
        [SerializeField] int slotsPerLine = 6;
        [SerializeField] float minHeightFor3Workers = 195;
        [SerializeField] float minHeightFor4Workers = 305;

        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] List<IngredientsStorageSlot> slots;

        Institution institution;


        public void SetUp(Institution institution)
        {
            this.institution = institution;
            AdjustMinHeight();
            // Update is called directly so the slots are filled at once instead of waiting for the
            // next frame.
            Update();
        }

        private void AdjustMinHeight()
        {
            resizer.minHeight = GetMinHeight();
        }

        private float GetMinHeight()
        {
            // Only 3 or 4 workplaces have a configured minimum height, and any other count gives
            // 0.
            switch (institution.Workplaces.Length)
            {
                case 3: return minHeightFor3Workers;
                case 4: return minHeightFor4Workers;
            }

            return 0;
        }

        void Update()
        {
            if (institution == null)
                return;

            UpdateSlots();
        }

        private void UpdateSlots()
        {
            var index = 0;
            foreach (var kv in institution.state.storage.goods)
            {
                if (kv.Value <= 0)
                    continue;

                GetOrCreate(slots, index++).SetUp(new Good(kv), OnGoodRemoved);
            }

            HideRest(slots, index);

            // At least 1 is passed, so an empty storage is still sized as one slot.
            resizer.Resize(Mathf.Max(1, index), slotsPerLine);
        }

        private void OnGoodRemoved(Good good)
        {
            // The good is taken out of the institution's storage first and then stored in the main
            // storage.
            institution.state.storage.Remove(good);
            GameMB.StorageService.Main.Store(good);
        }

        protected virtual void EditorSetUp()
        {
            EnsureComponent(resizer, out resizer);
            EnsureArray(slots, out slots);
        }
    }
}
