/*
 * Panel for a selected house, reachable through the static Preview set in Awake. Show binds the
 * house, switches the upgrades tab on its upgrade availability and fills one resident button per
 * maximum housing place. Places past the currently open count are shown as locked. Toggling a
 * button's lock locks or unlocks a place on the house and refreshes the panel at once. Hiding
 * releases focus on the house's field and clears the binding.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.View;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class HousePanel : BuildingPanel
    {
        public static HousePanel Preview;

        [SerializeField] TMP_Text residentsText;
        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] BuildingTabsPanel tabsPanel;
        [SerializeField] BuildingPanelTab upgradesTab;
        [SerializeField] List<HouseResidentButton> slots;

        House current;

        void Awake()
        {
            Preview = this;
        }

        protected override void Start()
        {
            base.Start();
            StartTabs();
        }

        void StartTabs()
        {
            if (tabsPanel != null)
            {
                tabsPanel.StartTabs(this);
            }
        }

        public void Show(House house)
        {
            SetUpBuilding(house);
            current = house;

            SetUpUpgradeTab();
            UpdateSlots();
            UpdateLayouts();
        }

        public override void Hide()
        {
            base.Hide();

            // The guard sends a focus release only when a house was actually shown.
            if (current != null)
            {
                GameMB.GameBlackboardService.OnFocusReleased.OnNext(current.Field);
                current = null;
            }
        }

        protected override void OnUpdate()
        {
            UpdateResidentsTexts();
            UpdateSlots();
            UpdateLayouts();
        }

        void UpdateSlots()
        {
            int housingBays = current.GetMaxHousingPlaces();
            // Places from GetHousingPlaces onward are locked: with 4 maximum places and 3 open
            // ones, index 3 shows as locked.
            for (int i = 0; i < housingBays; i++)
            {
                GetOrCreate(slots, i)
                .SetUp(
                    GetVillagerAtIndex(i),
                    isLocked: i >= current.GetHousingPlaces(),
                    OnLockChanged
                );
            }

            resizer.Resize(housingBays);
            HideRest(slots, housingBays);
        }

        Villager GetVillagerAtIndex(int index)
        {
            // The residents list can be shorter than the places, and a missing index gives a null
            // villager, which shows as an empty slot.
            if (!current.state.residents.HasIndex(index))
            {
                return null;
            }
            return VillagersService.GetVillager(current.state.residents[index]);
        }

        void UpdateResidentsTexts()
        {
            residentsText.text = GetText(
                "GameUI_HousePanel_ResidentsCounter",
                current.state.residents.Count,
                current.GetHousingPlaces()
            );
        }

        void SetUpUpgradeTab()
        {
            tabsPanel.SwitchTab(upgradesTab, current.HasUpgrades);
        }

        void OnLockChanged(bool isLocked)
        {
            if (isLocked)
            {
                current.LockPlace();
            }
            else
            {
                current.UnlockPlace();
            }
            // Refreshes at once so the counter, villagers and lock icons show the change without
            // waiting for the next update.
            OnUpdate();
        }

        protected override void EditorSetUp()
        {
            EnsureComponent(resizer, out resizer, "Content/ResidentsPanel");
            EnsureComponent(residentsText, out residentsText, "Content/ResidentsPanel/Header");
            EnsureComponent(tabsPanel, out tabsPanel, "Content/TabsPanel");
            EnsureComponent(upgradesTab, out upgradesTab, "Content/TabsPanel/Upgrades");
            EnsureArray(slots, out slots);

            base.EditorSetUp();
        }
    }
}
