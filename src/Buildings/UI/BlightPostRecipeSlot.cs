/*
 * Shows one blight post recipe as a slot. SetUp keeps the post and the recipe state, looks up the
 * recipe model in settings, hands all three to the base slot, and then fills the ingredient sets,
 * the signs between sets, the limit panel and the production time. Update checks every frame
 * whether each ingredient set can be supplied and colours the set highlights to match. Toggle
 * clicks and ingredient slot interactions call the optional interaction callback. The optional
 * final product button opens the recipes popup for the produced good.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Goods;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups.Recipes;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class BlightPostRecipeSlot : BaseRecipeSlot
    {
        [SerializeField] private GameObject finalProductSign;

        [SerializeField] private BlightPostRecipeLimitPanel limitPanel;

        [SerializeField] private List<IngredientSlot> ingredientsSlots;

        [SerializeField] private List<GoodsSetSlotHighlight> setsHighlights;

        [Header("Optional")]
        [SerializeField] private Button finalProductButton;

        [Header("Manual Refs")]
        [SerializeField] private List<Transform> combineSigns;

        private BlightPost post;
        private BlightPostRecipeState state;
        private BlightPostRecipeModel model;
        private Action interactionCallback;

        protected override void Start()
        {
            base.Start();
            // StartButton reads the tutorial state and the biome, so it is deferred until the game
            // reports ready.
            CallWhenGameReady(StartButton);
        }

        private void StartButton()
        {
            if (finalProductButton == null)
                return;
            finalProductButton.AddCallback(OpenRecipesPopup);
            // In the biome's first tutorial the button stays visible but does not respond.
            finalProductButton.enabled = !TutorialService.IsFirstTutorial(GameMB.Biome);
        }

        public void SetUp(BlightPost post, BlightPostRecipeState state)
        {
            this.post = post;
            this.state = state;
            // The model has to be resolved first, because the base set-up and the GetRecipe and
            // SetUpName overrides read it.
            SetUpModel();
            SetUpBaseClass();
            SetUpRequirements();
            SetUpLimit();
            SetUpTime();
            SetActive(true);
        }

        /// <summary>
        /// Stores the callback that OnAnyInteraction invokes. The two-argument overload does not
        /// clear it, so a callback set earlier stays in place.
        /// </summary>
        public void SetUp(BlightPost post, BlightPostRecipeState state, Action interactionCallback)
        {
            this.interactionCallback = interactionCallback;
            SetUp(post, state);
        }

        private void SetUpModel()
        {
            model = Settings.GetBlightPostRecipe(state.model);
        }

        protected override RecipeModel GetRecipe()
        {
            return model;
        }

        private void SetUpBaseClass()
        {
            // Calls the base slot's three-argument SetUp, passing the resolved model as well as
            // the post and state.
            SetUp(post, model, state);
        }

        protected override void SetUpName()
        {
            nameText.text = model.producedGood.DisplayName;
        }

        private void SetUpRequirements()
        {
            // After the loop, i is the number of ingredient sets, and HideRest hides any
            // ingredient slots beyond that count.
            int i = 0;
            foreach (IngredientState[] set in state.ingredients)
            {
                this.GetOrCreate(ingredientsSlots, i++).SetUpActive(set, OnAnyInteraction);
            }

            this.HideRest(ingredientsSlots, i);

            // Places one sign between each adjacent pair of sets, so i sets need i-1 signs. With 3
            // sets, signs 0 and 1 are shown and HideRest hides everything from index 2 on. With 0
            // or 1 set the loop does not run, j stays 0 and all signs are hidden.
            int j = 0;
            for(j = 0; j< i-1; j++)
            {
                var icon = this.GetOrCreate(combineSigns, j);
                icon.SetActive(true);
            }

            this.HideRest(combineSigns, j);
           
        }

        private void SetUpRequirementsHighlights()
        {
            int i = 0;
            foreach (IngredientState[] set in state.ingredients)
            {
                // Each highlight receives the size of its set and whether that set can currently
                // be supplied.
                this.GetOrCreate(setsHighlights, i++).SetUp(set.Length, HasGoodsToStart(set));
            }
            this.HideRest(setsHighlights, i);
        }

        /// <summary>
        /// Returns true when the post is inactive, so nothing is flagged. Otherwise it returns true
        /// as soon as one allowed ingredient is available in main storage or already held in the
        /// post's ingredient storage. Disallowed ingredients are skipped, so an empty set or a set
        /// with no allowed ingredient gives false.
        /// </summary>
        private bool HasGoodsToStart(IngredientState[] set)
        {
            if (!state.active)
                return true;

            foreach (IngredientState ingredient in set)
            {
                if (!ingredient.allowed)
                    continue;
                if (GameMB.StorageService.Main.IsAvailable(ingredient.good))
                    return true;
                if (post.state.ingredientsStorage.Contains(ingredient.good))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Polled every frame because this slot gets no notice when storage contents change.
        /// </summary>
        void Update()
        {
            SetUpRequirementsHighlights();
        }

        protected override void SetUpGood()
        {
            base.SetUpGood();
            // The final product sign appears only when the recipe has at least one required good.
            finalProductSign.SetActive(model.requiredGoods.Length > 0);
        }

        protected override Good GetProduct()
        {
            return model.producedGood.ToGood();
        }

        protected override void OnToggleClicked()
        {
            post.SwitchProductionOf(state);
            // The owner is notified after the post has switched production, so it sees the new
            // state.
            OnAnyInteraction();
        }

        private void OnAnyInteraction()
        {
            interactionCallback?.Invoke();
        }

        private void SetUpTime()
        {
            // Uses the model's base production time after the effects service has adjusted it for
            // this post.
            SetUpTime(
                GameMB.EffectsService.GetBuildingProductionTime(post, model, model.productionTime));
        }

        private void SetUpLimit()
        {
            limitPanel.SetUp(post, state);
        }

        private void OpenRecipesPopup()
        {
            // Publishes a popup request for the produced good on the blackboard stream, and
            // whatever listens opens the popup.
            GameMB.GameBlackboardService.RecipesPopupRequested.OnNext(new RecipesPopupRequest(model.producedGood.good, true));
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(finalProductSign, out finalProductSign, "Slots/Equal");
            this.EnsureComponent(finalProductButton, out finalProductButton, "Slots/FinishedGoodSlot");
            this.EnsureComponent(limitPanel, out limitPanel, "Limit");
            this.EnsureArray(ingredientsSlots, out ingredientsSlots);
            this.EnsureArray(setsHighlights, out setsHighlights);
        }
    }
}
