/*
 * Shows one building level as a header and a row of perk slots, one per option in the level model,
 * and passes perk clicks to the owner. SetUp stores the building, model, level and click callback
 * before any slot is built, because the state checks read them. Each perk slot's interactable,
 * dimmed and completed look comes from the building's current level and its upgrade record. A
 * click marks a single perk as picked within this level.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using QFSW.QC;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class BuildingLevelSlot : GameMB, ISlot
    {
        [SerializeField] TMPro.TMP_Text header = null!;
        [SerializeField] HorizontalLayout layout = null!;
        [SerializeField] List<UpgradePerkSlot> slots = null!;

        // state
        UpgradableBuilding building = null!;
        BuildingLevelModel model = null!;
        int level;

        // references
        Action<UpgradePerkSlot, BuildingLevelSlot> clickCallback = null!;

        UpgradePerkSlot? current = null;

        public int Level => level;
        public BuildingLevelModel Model => model;

        public void SetUp(
            UpgradableBuilding building,
            BuildingLevelModel model,
            int level,
            Action<UpgradePerkSlot, BuildingLevelSlot> clickCallback
        )
        {
            this.building = building;
            this.model = model;
            this.clickCallback = clickCallback;
            this.level = level;
            // Clearing the pick means a rebuilt level starts with no highlighted perk.
            current = null;

            SetUpHeader();
            SetUpSlots();
            SetActive(true);
        }

        void SetUpHeader()
        {
            header.text = GetText(Texts.Level, level);
        }

        void SetUpSlots()
        {
            var index = 0;
            // index is both the option index given to each perk and the count of slots in use, so
            // slots from that index on are hidden afterwards.
            foreach (var perk in model.options)
            {
                var slot = GetOrCreate(slots, index);
                SetUpSlot(slot, perk, index++);
            }

            layout.Rebuild(slots);
            this.HideRest(slots, index);
        }

        void SetUpSlot(UpgradePerkSlot slot, BuildingPerkModel perk, int optionIndex)
        {
            slot.SetUp(building, perk, optionIndex, OnPerkSlotClicked);
            slot.SetInteractable(ShouldSlotBeInteractable());
            slot.SetDimmed(ShouldSlotBeDimmed(optionIndex));
            slot.SetCompleted(ShouldSlotBeCompleted(optionIndex));
        }

        /// <summary>
        /// Only the level directly above the building's current one can be picked. With current
        /// level 1, the slot for level 2 is interactable and levels 3 and up are not.
        /// </summary>
        bool ShouldSlotBeInteractable()
            => building.GetCurrentLevel() == level - 1;

        /// <summary>
        /// A perk is greyed out when its level can't be picked yet and it was not the chosen
        /// upgrade, e.g. every perk of level 3 while the building is at level 1.
        /// </summary>
        bool ShouldSlotBeDimmed(int perkIndex)
            => !ShouldSlotBeInteractable() && !ShouldSlotBeCompleted(perkIndex);

        bool ShouldSlotBeCompleted(int perkIndex)
            => building.IsUpgraded(level, perkIndex);

        void OnPerkSlotClicked(UpgradePerkSlot slot)
        {
            // Unpicks this level's previous choice before highlighting the new one, then reports
            // both the slot and this level to the owner.
            current?.Unpick();
            current = slot;
            current.Pick();
            clickCallback(slot, this);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(out layout);
            this.EnsureComponent(out header, "Header");
            this.EnsureArray(out slots);
        }
    }
}
