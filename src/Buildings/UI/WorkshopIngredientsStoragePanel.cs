/*
 * Lists the goods held in a workshop's ingredient storage as removable slots. SetUp binds the
 * workshop, fills the slots at once, sets a minimum height from the number of workplaces and
 * releases the activation lock. Unity then calls Update each frame to redraw the slots; clicking a
 * slot's remove action moves that good back to main storage.
 */
namespace Rendania.Buildings.UI
{
    using System.Collections.Generic;
    using Model;
    using UnityEngine;
    using Rendania.View;

    public class WorkshopIngredientsStoragePanel : GameMB
    {
        [Header("Settings")]
        [SerializeField] private int slotsPerLine = 6;
        [SerializeField] private float minHeightFor3Workers = 195;
        [SerializeField] private float minHeightFor4Workers = 305;
        
        [SerializeField] private ActivationLock activation;
        [SerializeField] private SimpleVerticalResizer resizer;
        [SerializeField] private List<IngredientsStorageSlot> slots;
        
        private Workshop workshop;

        public void SetUp(Workshop workshop)
        {
            this.workshop = workshop;

            // Calling Update directly fills the slots right away instead of waiting for the next
            // frame.
            Update();
            
            AdjustMinHeight();
            SetActivation();
        }

        private void AdjustMinHeight()
        {
            resizer.minHeight = GetMinHeight();
        }

        private float GetMinHeight()
        {
            int totalWorkers = workshop.Workplaces.Length;

            // Only workshops with 3 or 4 workplaces get a minimum height; any other count gets 0.
            switch (totalWorkers)
            {
                case 3: return minHeightFor3Workers;
                case 4: return minHeightFor4Workers;
            }

            return 0;
        }

        private void SetActivation()
        {
            activation.Release(this);
        }

        private void Update()
        {
            // Unity calls Update before any SetUp too, so it does nothing until a workshop is
            // bound.
            if (workshop == null) return;
            UpdateSlots();
        }

        private void UpdateSlots()
        {
            int index = 0;
            foreach (var pair in workshop.state.ingredientsStorage.goods)
            {
                // Entries with zero or negative amounts get no slot, so shown slots stay packed
                // from index 0.
                if (pair.Value <= 0) continue;

                this.GetOrCreate(slots, index++)
                    .SetUp(new Good(pair), OnGoodRemoved);
            }
            this.HideRest(slots, index);
            
            // Max keeps room for at least one slot when storage is empty; with 7 goods the resizer
            // gets 7 and 6 per line.
            resizer.Resize(Mathf.Max(1, index), slotsPerLine);
        }

        private void OnGoodRemoved(Good good)
        {
            workshop.state.ingredientsStorage.Remove(good);
            // The good leaves the workshop's ingredient storage and goes into main storage.
            StorageService.Main.Store(good);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(activation, out activation);
            this.EnsureComponent(resizer, out resizer);
            this.EnsureArray(slots, out slots);
        }
    }
}
