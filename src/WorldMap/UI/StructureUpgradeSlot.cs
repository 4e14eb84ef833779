/*
 * Lays out one capital structure's upgrades as a vertical column of slots and draws a progress bar
 * along it. SetUp stores the structure, the per-level slot counts and the layout. It then sizes
 * the rect, positions each upgrade slot and sets the vertical and fill bars, all from those shared
 * fields. The fill bar is recomputed whenever a capital upgrade unlocks while the slot is active,
 * which relies on SetUp having run.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class StructureUpgradeSlot : WorldMB
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private RectTransform verticalBar;
        [SerializeField] private RectTransform barFill;
        [SerializeField] private List<CapitalUpgradeSlot> slots;

        private CapitalStructureModel structure;
        private CapitalUpgradePopup.Layout layout;
        /// <summary>
        /// levelsAmounts[i] is the number of slots on level i; it must have an entry for every
        /// level below the highest requiredLevel, or SumPreviousLevels indexes out of range.
        /// </summary>
        private int[] levelsAmounts;

        private void Start()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService
                .CapitalUpgradeUnlocked
                .WhenActive(this)
                .Subscribe(_ => SetUpFillBar())
                .AddTo(this);
        }

        public void SetUp(CapitalStructureModel structure, int[] levelsAmounts, CapitalUpgradePopup.Layout layout)
        {
            this.structure = structure;
            this.levelsAmounts = levelsAmounts;
            this.layout = layout;
            SetUpHeight();
            SetUpSlots();
            SetUpVerticalBar();
            SetUpFillBar();
            SetActive(true);
        }

        private void SetUpHeight()
        {
            // The column height equals the y position of the last upgrade in the structure's list.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, CalculatePositionFor(structure.upgrades.Last()).y);
        }

        private void SetUpSlots()
        {
            var i = 0;
            foreach (var slot in structure.upgrades)
            {
                GetOrCreate(slots, i++)
                    .SetUp(structure, slot, CalculatePositionFor(slot));
            }

            this.HideRest(slots, i);
        }

        private Vector2 CalculatePositionFor(CapitalUpgradeModel upgrade)
        {
            // y = lowerPadding + slots on lower levels × spacing + requiredLevel × levelSpacing +
            // index within the level × spacing. With padding 10, spacing 40, levelSpacing 20 and
            // levelsAmounts {2,3}, the second upgrade on level 2 gets 10 + 200 + 40 + 40 = 290.
            return new Vector2(
                0,
                layout.lowerPadding
                + SumPreviousLevels(upgrade.requiredLevel) + (upgrade.requiredLevel * layout.levelSpacing)
                + (GetIndexOnLevel(upgrade) * layout.spacing));
        }

        private float SumPreviousLevels(int requiredLevel)
        {
            // Levels are 0-based - first level is 0
            var sum = 0f;

            for (int i = 0; i < requiredLevel; i++)
                sum += levelsAmounts[i] * layout.spacing;

            return sum;
        }

        private int GetIndexOnLevel(CapitalUpgradeModel upgrade)
        {
            var index = 0;

            // Counts earlier upgrades on the same level until it reaches this one, so the order
            // within a level follows list order. It throws if the upgrade is not in the
            // structure's list.
            foreach (var item in structure.upgrades)
            {
                if (item == upgrade)
                    return index;

                if (item.requiredLevel == upgrade.requiredLevel)
                    index++;
            }

            throw new System.Exception("Can't calculate index for " + upgrade.Name);
        }

        private void SetUpVerticalBar()
        {
            // The bar starts at the first slot's y.
            verticalBar.SetBottom(slots.First().GetRectTransform().anchoredPosition.y);
        }

        private void SetUpFillBar()
        {
            barFill.SetBottom(slots.First().GetRectTransform().anchoredPosition.y);
            // The top value is the rect height minus the target slot's y: height 290 with a slot
            // at 170 gives 120.
            barFill.SetTop(rect.sizeDelta.y - GetLastUnlockedSlot().GetRectTransform().anchoredPosition.y);
        }

        private CapitalUpgradeSlot GetLastUnlockedSlot()
        {
            // Returns the first slot whose model is not yet unlocked, so the fill stops at the
            // next locked upgrade.
            foreach (var slot in slots)
                if (slot.Model != null && !CapitalService.IsUnlocked(slot.Model))
                    return slot;

            // When every modeled slot is unlocked, the last active slot is used; Last throws if no
            // slot is active.
            return slots.Last(s => s.ActiveSelf);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(rect, out rect);
            this.EnsureComponent(verticalBar, out verticalBar, "ProgressBar");
            this.EnsureComponent(barFill, out barFill, "ProgressBar/Fill");
            this.EnsureArray(slots, out slots);
        }
    }
}
