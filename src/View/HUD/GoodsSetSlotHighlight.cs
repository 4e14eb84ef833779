/*
 * Marks a goods set slot whose goods are missing. When count is above 1 the active marker is used,
 * otherwise the locked marker. Either marker shows only when hasEnoughGoods is false. For example,
 * count 1 without enough goods shows only the locked marker, while count 3 with enough goods shows
 * neither.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class GoodsSetSlotHighlight : GameMB
    {
        [SerializeField]
        private Image activeHighlight;
        [SerializeField]
        private Image lockedHighlight;


        public void SetUp(
            int count,
            bool hasEnoughGoods
        )
        {
            if (count > 1)
            {
                activeHighlight.SetActive(!hasEnoughGoods);
                lockedHighlight.SetActive(false);
                return;
            }

            activeHighlight.SetActive(false);
            lockedHighlight.SetActive(!hasEnoughGoods);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref activeHighlight, "MissingGoodsMarker_Active");
            this.EnsureComponent(ref lockedHighlight, "MissingGoodsMarker_Locked");
            activeHighlight.SetActive(false);
            lockedHighlight.SetActive(false);
        }
    }
}
