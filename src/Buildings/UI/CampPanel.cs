/*
 * Panel for a Camp. Show binds the production-building base, stores the camp, builds the five mode
 * toggles and the storage panel, and then runs OnUpdate. OnUpdate asks the camp to update its
 * production and then fills one production slot per worker entry. Clicking a mode sets it on this
 * camp. If the "more" input modifier is held, the mode is also copied to every other camp and to
 * every construction of the same building model. The toggles are then rebuilt from the new mode.
 * Awake publishes the panel through the static Instance.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class CampPanel: ProductionBuildingPanel
    {
        /// <summary>
        /// Assigned in Awake, so it holds whichever CampPanel awoke last.
        /// </summary>
        public static CampPanel Instance;

        [SerializeField] ToggleButton noneButton;
        [SerializeField] ToggleButton onlyMarked;
        [SerializeField] ToggleButton noGlades;
        [SerializeField] ToggleButton noGladesAndOnlyMarked;
        [SerializeField] ToggleButton onlyMarkedGlades;
        [SerializeField] BuildingStoragePanel storagePanel;
        [SerializeField] List<CampProductionSlot> productionSlots;

        Camp camp;

        CampMode CurrentMode => camp.state.mode;


        void Awake()
        {
            Instance = this;
        }


        public void Show(Camp camp)
        {
            SetUpProductionBuilding(camp);
            // The camp must be stored before SetUpMode, SetUpStoragePanel and OnUpdate, since all
            // of them read it.
            this.camp = camp;

            SetUpMode();
            SetUpStoragePanel();
            OnUpdate();
        }


        void SetUpMode()
        {
            SetUpToggle(noneButton, CampMode.None);
            SetUpToggle(onlyMarked, CampMode.OnlyMarked);
            SetUpToggle(noGlades, CampMode.NoGlades);
            SetUpToggle(noGladesAndOnlyMarked, CampMode.NoGladesAndOnlyMarked);
            SetUpToggle(onlyMarkedGlades, CampMode.OnlyMarkedGlades);
        }

        void SetUpToggle(ToggleButton toggle, CampMode mode)
        {
            // A toggle is on only when its mode equals the camp's mode. The callback ignores isOn
            // and always applies that mode, so clicking the active toggle re-applies it.
            toggle.SetUp(camp.state.mode == mode, (isOn) => ModeToggleClicked(mode));
        }


        void SetUpStoragePanel()
        {
            storagePanel.SetUp(camp.ProductionStorage);
        }


        protected override void OnUpdate()
        {
            UpdateSlots();
        }


        void UpdateSlots()
        {
            UpdateProduction();
            UpdateProductionSlots();
        }


        void UpdateProduction()
        {
            camp.UpdateProduction();
        }


        void UpdateProductionSlots()
        {
            // Slot index follows the worker's position in camp.Workers. An entry with no worker
            // still uses up an index; its slot hides itself because GetWorker returns null.
            int maxCount = 0;
            foreach (int id in camp.Workers)
            {
                this.GetOrCreate(productionSlots, maxCount++)
                    .UpdateSlot(camp, GetWorker(id));
            }

            // Slots beyond the number of worker entries are hidden. For example, 3 entries leave
            // slots from index 3 onward hidden.
            this.HideRest(productionSlots, maxCount);
        }


        Forager GetWorker(int id)
        {
            // Ids of zero or less stand for an empty worker place and map to null.
            return id > 0 ? VillagersService.GetVillager(id).GetRole<Forager>() : null;
        }


        protected override void ShowProductionFinished(int index, int multiplier)
        {
            // The index is used directly as a slot index, matching the order used in
            // UpdateProductionSlots.
            this.GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }


        void ModeToggleClicked(CampMode mode)
        {
            camp.SetMode(mode);
            if (InputService.IsTriggering(InputConfig.InputModifierMore))
            {
                ShareMode();
            }

            // All five toggles are rebuilt so only the new mode shows as on.
            SetUpMode();
        }


        void ShareMode()
        {
            // The loop variable shadows the field, so the comparison and the source mode use
            // this.camp explicitly.
            foreach (Camp camp in BuildingsService.Camps.Values)
            {
                if (camp != this.camp)
                {
                    camp.SetMode(this.camp.state.mode);
                }
            }

            foreach (var construction in BuildingsService.Constructions.Values)
            {
                // Any construction whose building model matches this camp's model is cast to Camp,
                // so each such construction must be a Camp.
                if (construction.BuildingModel == camp.BuildingModel && construction != camp)
                {
                    ((Camp) construction).SetMode(this.camp.state.mode);
                }
            }
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(storagePanel, out storagePanel, "Content/StoragePanel");
            this.EnsureComponent(noneButton, out noneButton, "Content/SettingsPanel/None");
            this.EnsureComponent(onlyMarked, out onlyMarked, "Content/SettingsPanel/OnlyMarked");
            this.EnsureComponent(noGlades, out noGlades, "Content/SettingsPanel/NoGlades");
            this.EnsureComponent(noGladesAndOnlyMarked, out noGladesAndOnlyMarked, "Content/SettingsPanel/NoGladesAndOnlyMarked");
            this.EnsureComponent(onlyMarkedGlades, out onlyMarkedGlades, "Content/SettingsPanel/OnlyMarkedGlades");
            // Editor-time binding of the mode toggles and storage panel by child path, and
            // collection of the production slots.
            this.EnsureArray(productionSlots, out productionSlots);
        }
    }
}
