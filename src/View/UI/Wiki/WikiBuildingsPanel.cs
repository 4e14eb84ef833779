/*
 * Shows the wiki's buildings category: a slot for each building whose category is on the HUD, with
 * unlocked buildings by name followed by locked ones by unlock level. One of three preview panels
 * is chosen by the building's model type. A building-preview request from the blackboard opens the
 * popup and picks that building's slot. The pick returns through the slot's callback into Pick,
 * which moves the highlight and fills the matching preview. On each show the slots are rebuilt and
 * the previously shown building is picked again, or the first slot if that building has no slot.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiBuildingsPanel : WikiCategoryPanel
    {
        [SerializeField] private GameObject activeMarker;
        [SerializeField] private SimplePreview simplePreview;
        [SerializeField] private InstitutionPreview institutionPreview;
        [SerializeField] private WorkshopPreview workshopPreview;
        [SerializeField] private List<WikiBuildingSlot> slots;

        private WikiBuildingSlot currentSlot;
        private Component currentPreview;

        protected override void OnStart()
        {
            PrepareForEvents();
            PreparePreviews();
        }
        
        // ---

        private void PrepareForEvents()
        {
            MB.BlackboardService.OnBuildingPreviewRequested
                .WhenActive(activeMarker)
                .Subscribe(ShowBuilding)
                .AddTo(this);
        }

        private void PreparePreviews()
        {
            // Only the simple preview is left visible at start. PickPanel relies on this when no
            // preview has been picked yet.
            institutionPreview.SetActive(false);
            workshopPreview.SetActive(false);
        }
        
        private void ShowBuilding(BuildingModel model)
        {
            RequestPopup();
            GetSlotFor(model).Pick();
        }

        protected override void OnShow()
        {
            var shown = currentSlot?.Building;
            // The current slot is cleared before the rebuild because slot objects are reused. The
            // same object may now hold another building, and Pick would otherwise skip it as
            // already current.
            currentSlot?.Unhilight();
            currentSlot = null;
            SetUpSlots();
            var sameSlot = shown == null ? null : slots.FirstOrDefault(s => s.Building == shown);
            if (sameSlot != null)
                Pick(sameSlot);
            EnsureAnyPick();
        }

        private void EnsureAnyPick()
        {
            if (currentSlot == null)
                Pick(slots.First());
        }
        
        private WikiBuildingSlot GetSlotFor(BuildingModel building) => slots.First(ts => ts.Building == building);


        // --- Slots

        private void SetUpSlots()
        {
            int i = 0;
            
            foreach (var building in GetBuildings())
                if (building.category.isOnHUD)
                    GetOrCreate(slots, i++).SetUp(building, Pick);

            HideRest(slots, i);
        }

        private IEnumerable<BuildingModel> GetBuildings()
        {
            // Unlocked buildings come first, sorted by display name, then locked ones sorted by
            // unlock level. The HUD filter in SetUpSlots is applied after this ordering.
            var unlocked = MB.Settings.Buildings
                .Where(IsUnlocked)
                .OrderBy(b => b.displayName.Text);
            var locked = MB.Settings.Buildings
                .Where(IsLocked)
                .OrderBy(GetUnlockLevel);

            return unlocked.Concat(locked);
        }
        
        private bool IsLocked(BuildingModel building) => !MB.MetaConditionsService.IsUnlocked(building);

        private bool IsUnlocked(BuildingModel building) => MB.MetaConditionsService.IsUnlocked(building);

        private int GetUnlockLevel(BuildingModel building)
        {
            int unlockAt = MB.MetaConditionsService.GetUnlockLevel(building);

            // A level of zero or less sorts last. For example, levels 3, 0 and 1 give keys 3,
            // int.MaxValue and 1, so the order is 1, 3, 0.
            if (unlockAt <= 0)
                return int.MaxValue;

            return unlockAt;
        }

        private void Pick(WikiBuildingSlot slot)
        {
            if (slot == currentSlot)
                return;

            currentSlot?.Unhilight();
            currentSlot = slot;
            currentSlot.Highlight();
            ShowPreviewFor(currentSlot.Building);
        }

        private void PickPanel(Component preview)
        {
            // Picking the visible preview again does nothing. When none has been picked yet, the
            // simple preview is taken as the visible one and hidden before the new one is shown.
            if (currentPreview == preview)
                return;

            (currentPreview ?? simplePreview).SetActive(false);
            currentPreview = preview;
            currentPreview.SetActive(true);
        }

        private void ShowPreviewFor(BuildingModel model)
        {
            switch (model)
            {
                // Each preview is filled before PickPanel makes it visible.
                case InstitutionModel institutionModel:
                    institutionPreview.Show(institutionModel);
                    PickPanel(institutionPreview);
                    break;
                    
                case WorkshopModel workshopModel:
                    workshopPreview.Show(workshopModel);
                    PickPanel(workshopPreview);
                    break;
                    
                default:
                    simplePreview.Show(model);
                    PickPanel(simplePreview);
                    break;
            }
        }
        
        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(simplePreview, out simplePreview, "Previews/Simple");
            EnsureComponent(institutionPreview, out institutionPreview, "Previews/Institution");
            EnsureComponent(workshopPreview, out workshopPreview, "Previews/Workshop");
            EnsureArray(slots, out slots);
        }
        #endregion
    }
}
