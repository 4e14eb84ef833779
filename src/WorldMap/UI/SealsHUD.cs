/*
 * Shows the current cycle's seal fragment count. SealsHUD pushes the count into its slot on every
 * update. The slot writes the number and activates itself each time, so it stays visible even at
 * zero.
 */
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class SealFragmentsSlot : WorldMB
    {
        [SerializeField] TMPro.TMP_Text counter;

        public void SetUp(int amount)
        {
            SetUpCounter(amount);
            // Called every update, so any code that hides the slot is overridden on the next
            // frame.
            SetActive(true);
        }

        void SetUpCounter(int amount)
        {
            counter.text = amount.ToString();
        }

        protected void EditorSetUp()
        {
            this.EnsureComponent(counter, out counter, "Counter");
        }
    }

    public class SealsHUD : WorldMB
    {
        [SerializeField] SealFragmentsSlot fragments;

        void Start()
        {
            SetUpUpdate(SelfUpdate);
        }

        void SelfUpdate()
        {
            fragments.SetUp(WorldStateService.Cycle.sealFragments);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(fragments, out fragments, "Content/Slots/SealFragmentsSlot");
        }
    }
}
