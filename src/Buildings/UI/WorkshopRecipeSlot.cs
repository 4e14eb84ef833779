/*
 * One recipe row in the workshop panel. SetUp resolves the recipe model from the state, runs the
 * base recipe slot setup and fills the limit, priority, inactive blend, ingredient slots and time.
 * Unity's Update then refreshes the ingredient set highlights and production time each frame, so
 * they follow storage and effects. The toggle switches production of the recipe, the optional
 * product button requests the recipes popup, and the particles mark the row after a priority move.
 */
namespace Rendania.Buildings.UI
{
    using System;
    using System.Collections.Generic;
    using Rendania.Model;
    using Rendania.View.HUD;
    using Rendania.View.Popups.Recipes;
    using UnityEngine;
    using UnityEngine.UI;
    using Rendania.View;
    using UniRx;

    public class WorkshopRecipeSlot : BaseRecipeSlot
    {
        [SerializeField] WorkshopRecipeLimitPanel limitPanel;
        [SerializeField] WorkshopRecipePrioPanel prioPanel;
        [SerializeField] GameObject finalProductSign;
        [SerializeField] GameObject activeBlend;
        [SerializeField] List<IngredientSlot> ingredientsSlots;
        [SerializeField] List<GoodsSetSlotHighlight> setsHighlights;

        [Header("Optional")]
        [SerializeField] Button finalProductButton;
        [SerializeField] ParticleSystem slotUpParticle;
        [SerializeField] ParticleSystem slotDownParticle;

        [Header("Manual Refs")]
        [SerializeField] List<Transform> combineSigns;

        private Workshop workshop;
        private WorkshopRecipeState state;
        private WorkshopRecipeModel model;
        private Action interactionCallback;
        private Action<WorkshopRecipeState> onPrioChanged;
        /// <summary>
        /// Exposed so the workshop panel can find this row by its recipe state after a priority
        /// change.
        /// </summary>
        public WorkshopRecipeState State => state;


        protected override void Start()
        {
            base.Start();
            // Wiring waits until the game is ready, since it reads the tutorial state.
            CallWhenGameReady(StartButton);
        }
        
        private void StartButton()
        {
            // The product button is optional; without it the popup cannot be opened from this row.
            if (finalProductButton == null)
                return;

            finalProductButton.AddCallback(OpenRecipesPopup);
            // The product button stays disabled during the biome's first tutorial.
            finalProductButton.enabled = !TutorialService.IsFirstTutorial(Biome);
        }

        public void SetUp(Workshop workshop, WorkshopRecipeState state, Action<WorkshopRecipeState> onPrioChanged)
        {
            this.workshop = workshop;
            this.state = state;
            this.onPrioChanged = onPrioChanged;

            // The model is resolved first; base setup, name, time and the product all read it.
            SetUpModel();
            SetUpBaseClass();
            SetUpLimit();
            SetUpPrio();
            SetUpBlend();
            SetUpRequirements();

            SetUpTime();

            SetActive(true);
        }

        /// <summary>
        /// This overload also stores an interaction callback; the other overload leaves any stored
        /// callback unchanged.
        /// </summary>
        public void SetUp(Workshop workshop, WorkshopRecipeState state, Action interactionCallback,
            Action<WorkshopRecipeState> onPrioChanged)
        {
            this.interactionCallback = interactionCallback;
            SetUp(workshop, state, onPrioChanged);
        }

        private void SetUpModel()
        {
            model = Settings.GetWorkshopRecipe(state.model);
        }

        protected override RecipeModel GetRecipe()
        {
            return model;
        }

        private void SetUpBaseClass()
        {
            // Hands workshop, resolved model and state to the base recipe slot setup.
            SetUp(workshop, model, state);
        }

        protected override void SetUpName()
        {
            nameText.text = model.producedGood.DisplayName;
        }

        private void SetUpLimit()
        {
            limitPanel.SetUp(workshop, state);
        }

        private void SetUpPrio()
        {
            // The priority panel is optional.
            if (prioPanel == null) return;

            prioPanel.SetUp(state, onPrioChanged);
        }

        private void SetUpBlend()
        {
            // The blend covers the row while the recipe is switched off.
            activeBlend.SetActive(!state.active);
        }

        private void SetUpRequirements()
        {
            int index = 0;
            foreach (var set in state.ingredients)
            {
                this.GetOrCreate(ingredientsSlots, index++)
                    .SetUpActive(set, OnAnyInteraction);
            }

            this.HideRest(ingredientsSlots, index);

            // Ingredient sets are joined by combine signs, one fewer than the sets: 3 sets show 2
            // signs, while 0 or 1 sets show none.
            int counter = 0;
            for (; counter < index - 1; counter++)
            {
                this.GetOrCreate(combineSigns, counter).SetActive(true);
            }

            this.HideRest(combineSigns, counter);
        }

        private void SetUpRequirementsHighlights()
        {
            int index = 0;
            foreach (IngredientState[] set in state.ingredients)
            {
                this.GetOrCreate(setsHighlights, index++).SetUp(set.Length, HasGoodsToStart(set));
            }

            this.HideRest(setsHighlights, index);
        }

        private bool HasGoodsToStart(IngredientState[] set)
        {
            // An inactive recipe counts every set as satisfied, so it shows no shortage.
            if (!state.active) return true;

            foreach (var ingredient in set)
            {
                // Only allowed ingredients count; a set is satisfied as soon as one of them is
                // available.
                if (!ingredient.allowed) continue;

                // An ingredient counts when main storage holds its full amount, within limits, or
                // the workshop's own ingredient storage contains it.
                if (StorageService.GetAmountWithLimit(ingredient.good.name) >= ingredient.good.amount)
                    return true;

                if (workshop.state.ingredientsStorage.Contains(ingredient.good))
                    return true;
            }

            return false;
        }

        void Update()
        {
            // Refreshed every frame, so highlights and time follow storage and effect changes
            // without a new SetUp.
            SetUpRequirementsHighlights();
            SetUpTime();
        }

        protected override void SetUpGood()
        {
            base.SetUpGood();

            // The equals sign is shown only when the recipe has required goods.
            finalProductSign.SetActive(model.requiredGoods.Length > 0);
        }

        protected override Good GetProduct()
        {
            return model.producedGood.ToGood();
        }
        
        protected override void OnToggleClicked()
        {
            // The workshop switches the recipe, then the blend is redrawn and the interaction
            // callback fires.
            workshop.SwitchProductionOf(state);
            SetUpBlend();
            OnAnyInteraction();
        }

        private void OnAnyInteraction()
        {
            interactionCallback?.Invoke();
        }

        private void SetUpTime()
        {
            // Shown time is the recipe's base production time after building effects are applied.
            SetUpTime(EffectsService
                .GetBuildingProductionTime(workshop, model, model.productionTime));
        }

        public void OnGlobalLimitChanged(int globalLimit)
        {
            limitPanel.GlobalLimitChanged(globalLimit);
        }

        private void OpenRecipesPopup()
        {
            // Requests the popup for the produced good; the workshop panel hides itself on this
            // request while open.
            GameBlackboardService.RecipesPopupRequested.OnNext(new RecipesPopupRequest(model.producedGood.good, true));
        }

        public void ShowMovedDownParticle()
        {
            // Restart with true also restarts child particle systems.
            slotDownParticle.Restart(true);
            SoundsManager.PlaySoundEffect(Sounds.RecipeSlotMoved);
        }

        public void ShowMovedUpParticle()
        {
            slotUpParticle.Restart(true);
            SoundsManager.PlaySoundEffect(Sounds.RecipeSlotMoved);
        }

        #region Editor
        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(limitPanel, out limitPanel, "Limit");
            this.EnsureComponent(prioPanel, out prioPanel, "PrioPanel");
            EnsureComponent(finalProductSign, out finalProductSign, "Slots/Equal");
            this.EnsureComponent(finalProductButton, out finalProductButton, "Slots/FinishedGoodSlot");
            EnsureComponent(activeBlend, out activeBlend, "Blend");

            this.EnsureComponent(slotUpParticle, out slotUpParticle, "Particle From Up");
            this.EnsureComponent(slotDownParticle, out slotDownParticle, "Particle From Down");
            this.EnsureArray(ingredientsSlots, out ingredientsSlots);
            this.EnsureArray(setsHighlights, out setsHighlights);
        }
        #endregion
    }
}
