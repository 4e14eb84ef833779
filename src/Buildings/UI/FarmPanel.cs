/*
 * Shows a farm's production panel: stored goods, recipe buttons, counts of sown and plowed fields
 * in range, a button that starts building a new field, and one production slot per worker. Show
 * sets up the shared production part, stores the farm and displays its area. Hide removes that
 * area before the base hide runs. OnUpdate refreshes the field counters and the worker slots. The
 * field button and the plowed-fields tooltip are wired once in Start, the button only after the
 * game is ready, and the static Instance is set in Awake.
 */
#nullable enable
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using static Rendania.View.HUD.SimpleTooltipRemoteTrigger;

namespace Rendania.Buildings.UI
{
    public class FarmPanel : ProductionBuildingPanel
    {
        public static FarmPanel Instance = null!;

        [SerializeField] TMPro.TMP_Text fieldsText = null!;
        [SerializeField] TMPro.TMP_Text plowedFieldsText = null!;
        [SerializeField] SimpleVerticalResizer recipesResizer = null!;
        [SerializeField] BuildingStoragePanel storagePanel = null!;
        [SerializeField] BuildingSlot slot = null!;
        [SerializeField] FarmfieldModel fieldModel = null!;
        [SerializeField] SimpleTooltipRemoteTrigger plowedFieldsTooltipTrigger = null!;
        [SerializeField] List<FarmRecipeSlot> recipesButtons = null!;
        [SerializeField] List<FarmProductionSlot> productionSlots = null!;

        Farm current = null!;

        void Awake() => Instance = this;

        protected override void Start()
        {
            base.Start();
            SetUpTooltipTrigger();
            // Deferred until the game is ready. The field slot is set up once with the serialized
            // field model and stays the same for every farm.
            CallWhenGameReady(SetUpButtons);
        }

        public void Show(Farm farm)
        {
            SetUpProductionBuilding(farm);
            // Assigned after SetUpProductionBuilding and before every step below, all of which
            // read current.
            current = farm;
            SetUpStoragePanel();
            SetUpRecipesButtons();
            SetUpArea();
            OnUpdate();
        }

        void SetUpStoragePanel()
        {
            storagePanel.SetUp(current.ProductionStorage);
        }

        void SetUpRecipesButtons()
        {
            var index = 0;
            foreach (var recipe in current.state.recipes)
            {
                var slot = GetOrCreate(recipesButtons, index++);
                slot.SetUp(current, recipe);
            }

            // The resizer gets the recipe count, e.g. three recipes give three visible buttons and
            // a resize to 3.
            recipesResizer.Resize(index);
            this.HideRest(recipesButtons, index);
        }

        void SetUpArea()
        {
            current.ShowArea();
        }

        protected override void OnUpdate()
        {
            UpdateTexts();
            UpdateProductionSlots();
        }

        void UpdateProductionSlots()
        {
            var index = 0;
            // Slots follow the order of Workers, and an id of 0 or below gives a null farmer.
            foreach (var workerId in current.Workers)
            {
                var slot = GetOrCreate(productionSlots, index++);
                slot.UpdateSlot(current, GetFarmer(workerId));
            }

            this.HideRest(productionSlots, index);
        }

        Farmer? GetFarmer(int id) => id <= 0 ? null : VillagersService.GetVillager(id).GetRole<Farmer>();

        void UpdateTexts()
        {
            // Both counters use the count of revealed fields in range as their second value, so
            // sown and plowed fields are each shown against the same total.
            fieldsText.text = GetText("GameUI_FarmPanel_FieldsCounter",
                        current.CountSownFieldsInRange(),
                        current.CountAllReaveleadFieldsInRange()
                        );
            plowedFieldsText.text = GetText("GameUI_FarmPanel_PlowedFieldsCounter",
                        current.CountPlownFieldsInRange(),
                        current.CountAllReaveleadFieldsInRange()
                        );
        }

        void SetUpButtons()
        {
            slot.SetUp(fieldModel, OnSlotClicked);
        }

        void SetUpTooltipTrigger()
        {
            plowedFieldsTooltipTrigger.SetUp(
                headerSource: GetPlownTooltipHeader,
                descSource: GetPlownTooltipDesc
            );
        }

        string GetPlownTooltipHeader() => GetText("GameUI_FarmPanel_PlowedFieldsTooltip_Header");

        /// <summary>
        /// The model's extra production chance from plowing is rounded to a percentage before it
        /// goes into the description.
        /// </summary>
        string GetPlownTooltipDesc()
            => GetText("GameUI_FarmPanel_PlowedFieldsTooltip_Desc",
                TextsService.GetPercentage(current.model.plowingExtraProductionChance.RoundToPerc(), false, false)
                );

        void OnSlotClicked(BuildingModel model)
        {
            // The panel only publishes the request on the blackboard. Placing the field is left to
            // whatever listens to it.
            GameBlackboardService.BuildingConstructionRequested.OnNext(model);
        }

        public override void Hide()
        {
            // The area shown in Show is hidden before the base panel closes.
            current.HideArea();
            base.Hide();
        }

        protected override void ShowProductionFinished(int index, int multiplier)
        {
            GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(out fieldsText, "Content/BuildFieldsPanel/SownFields");
            this.EnsureComponent(out plowedFieldsText, "Content/BuildFieldsPanel/PlownFields");
            this.EnsureComponent(out plowedFieldsTooltipTrigger, "Content/BuildFieldsPanel/PlownFieldsTooltipTrigger");
            this.EnsureComponent(out slot, "Content/BuildFieldsPanel/Slot");
            this.EnsureComponent(out storagePanel, "Content/StoragePanel");
            this.EnsureComponent(out recipesResizer, "Content/RecipesPanel");
            this.EnsureArray(out productionSlots);
            this.EnsureArray(out recipesButtons);
        }
    }
}
