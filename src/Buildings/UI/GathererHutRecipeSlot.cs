/*
 * Recipe slot for a gatherer hut, with an optional priority panel and particles that show the slot
 * moving. SetUp stores the hut and callback, looks up the recipe model in settings, runs the base
 * setup, hands the state and callback to the priority panel, and shows the production time as
 * adjusted for this hut. GathererHutPanel calls the particle methods after it reorders recipes.
 */
using Rendania.Model;
using System;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class GathererHutRecipeSlot : BaseRecipeSlot
    {

        /// <summary>
        /// Exposes the bound state so GathererHutPanel can find this slot's index for a given
        /// recipe.
        /// </summary>
        public RecipeState State => recipeState;

        [SerializeField] RecipePrioPanel prioPanel;

        [Header("Optional")]
        [SerializeField] ParticleSystem slotLeftParticle;
        [SerializeField] ParticleSystem slotRightParticle;

        GathererHut gathererHut;
        GathererHutRecipeModel model;
        Action<RecipeState> onPrioChanged;


        public void SetUp(GathererHut gathererHut, RecipeState state, Action<RecipeState> onPrioChanged)
        {
            this.gathererHut = gathererHut;
            this.onPrioChanged = onPrioChanged;
            model = MB.Settings.GetGathererHutRecipe(state.model);
            SetUp(gathererHut, model, state);
            SetUpPrio();
            SetUpTime();
        }

        protected override RecipeModel GetRecipe() => model;

        protected override void SetUpName() => nameText.text = model.refGood.DisplayName;

        void SetUpPrio()
        {
            // Without a priority panel the slot shows no priority controls, and the callback is
            // never triggered from this slot.
            if (prioPanel == null)
                return;

            prioPanel.SetUp(recipeState, onPrioChanged);
        }

        void SetUpTime()
        {
            // The model's base production time goes through the effects service for this hut
            // before it is displayed.
            SetUpTime(GameMB.EffectsService.GetBuildingProductionTime(gathererHut, model, model.productionTime));

        }

        protected override void SetUpGood() => goodSlot.SetUp(GetProduct());

        /// <summary>
        /// The product is the model's refGood, the same good whose DisplayName is used for the
        /// slot's name.
        /// </summary>
        protected override Good GetProduct() => model.refGood.ToGood();

        protected override void OnToggleClicked() => gathererHut.SwitchProductionOf(recipeState);


        public void ShowMovedLeftParticle()
        {
            slotLeftParticle.Restart(true);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.RecipeSlotMoved);
        }


        public void ShowMovedRightParticle()
        {
            slotRightParticle.Restart(true);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.RecipeSlotMoved);

        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(prioPanel, out prioPanel, "PrioPanel");
            this.EnsureComponent(slotLeftParticle, out slotLeftParticle, "ParticleRight");
            this.EnsureComponent(slotRightParticle, out slotRightParticle, "ParticleLeft");
        }
    }
}
