/*
 * Shows a good together with its chance as percentage text. The slot receives the good converted
 * from the reference, and the chance is rounded with RoundToPerc before it is formatted.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class GoodSlotChance : MB
    {
        [SerializeField]
        private GoodSlot slot;
        [SerializeField]
        private TMP_Text chance;

        public void SetUp(GoodRefChance good)
        {
            slot.SetUp(good.ToGood());
            chance.text = TextsService.GetPercentage(good.chance.RoundToPerc());
        }

        private void Reset()
        {
            this.EnsureComponent(ref slot);
            this.EnsureComponent(ref chance, "Chance");
        }
    }
}
