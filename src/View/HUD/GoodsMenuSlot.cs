/*
 * Shows one entry of the radial goods menu: a good with its amount. It tracks whether the pointer
 * is over the entry and highlights it when the entry is hovered and allowed. SetUp resets the
 * hover state, records the show time and dims goods that are not allowed. The menu reads IsPicked
 * and Good to decide what a click selects. A disallowed slot still reports itself as picked but
 * never shows the highlight.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class GoodsMenuSlot
        : GameMB,
            IPointerEnterHandler,
            IPointerExitHandler
    {
        [SerializeField]
        private RangeGoodSlot slot;
        [SerializeField]
        private GameObject highlight;
        private GoodRef good;
        private bool isPicked;
        private bool isAllowed;
        private float initialDelay;
        private float showTime;

        public GoodRef Good => good;

        public void SetUp(GoodRef good, bool isAllowed, float initialDelay)
        {
            this.good = good;
            this.isAllowed = isAllowed;
            isPicked = false;
            this.initialDelay = initialDelay;
            showTime = Time.unscaledTime;
            slot.SetUp(good.ToGood(), GetAmount(), true);
            slot.SetDimmed(!isAllowed);
            UpdateHighlight(false);
        }

        /// <summary>
        /// Without a GameController, the good's own amount is shown. Otherwise the slot shows the
        /// amount currently in storage for that good's name.
        /// </summary>
        private int GetAmount()
        {
            if (GameController == null)
                return good.amount;

            return StorageService.GetStorage().GetAmount(good.Name);
        }

        public void OnPointerEnter()
        {
            if (!ActiveInHierarchy)
                return;

            OnPointerEnter(null);
        }

        public void OnPointerExit()
        {
            if (!ActiveInHierarchy)
                return;

            OnPointerExit(null);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPicked = true;
            UpdateHighlight();

            // The hover sound is held back until the menu's show delay has passed since SetUp, so
            // slots that appear under the cursor stay silent. For example, with a delay of 0.2 s,
            // hovering 0.1 s after setup plays no sound.
            if (isAllowed && Time.unscaledTime > showTime + initialDelay)
                MB.SoundsManager.PlayButtonSound();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPicked = false;
            UpdateHighlight();
        }

        private void UpdateHighlight()
        {
            UpdateHighlight(isPicked && isAllowed);
        }

        private void UpdateHighlight(bool isActive)
        {
            highlight.SetActive(isActive);
        }

        public bool IsPicked()
        {
            return isPicked;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref slot);
            this.EnsureComponent(ref highlight, "Highlight");
            highlight.SetActive(false);
        }
    }
}
