/*
 * Lists the goods with a positive amount in a blight post's ingredients storage as slots, laid out
 * with slotsPerLine per row. A slot's removal callback moves that good from the post's storage
 * back into main storage. SetUp binds the post, fills the slots once and releases the activation
 * lock. After that, Unity's Update refreshes the slots every frame while a post is bound.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class BlightPostIngredientsStoragePanel : GameMB
    {
        [Header("Settings")]
        [SerializeField] int slotsPerLine = 6;

        [SerializeField] ActivationLock activation;
        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] List<IngredientsStorageSlot> slots;

        BlightPost workshop;

        public void SetUp(BlightPost workshop)
        {
            this.workshop = workshop;
            Update();

            SetActivation();
        }

        void SetActivation()
        {
            activation.Release(this);
        }

        void Update()
        {
            if (workshop == null)
            {
                return;
            }

            UpdateSlots();
        }

        void UpdateSlots()
        {
            int i = 0;
            foreach (var good in workshop.state.ingredientsStorage.goods)
            {
                // Empty or negative entries are skipped, so slot indices count only the goods that
                // are shown.
                if (good.Value <= 0)
                {
                    continue;
                }

                GetOrCreate(slots, i++)
                .SetUp(new Good(good), OnGoodRemoved);
            }

            HideRest(slots, i);
            // Resizing is requested for at least one slot even when the storage holds nothing.
            resizer.Resize(Mathf.Max(1, i), slotsPerLine);
        }

        void OnGoodRemoved(Good good)
        {
            // The good is removed from the post before it is stored in main storage.
            workshop.state.ingredientsStorage.Remove(good);
            StorageService.Main.Store(good);
        }

        protected virtual void EditorSetUp()
        {
            EnsureComponent(activation, out activation);
            EnsureComponent(resizer, out resizer);
            EnsureArray(slots, out slots);
        }
    }
}
