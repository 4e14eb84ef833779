/*
 * Draws one mine recipe button with its product name, its production time as adjusted by effects,
 * and a charges bar showing how many charges of the produced good remain. The base setup runs
 * first with the mine, model and state; then the time and charges are filled in from the mine.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {
    public class MineRecipeSlot : BaseRecipeSlot {
        [SerializeField] TMP_Text progressText;
        [SerializeField] Slider progressBar;

        Mine mine;
        MineRecipeModel model;

        public void SetUp(Mine mine, RecipeState state) {
            this.mine = mine;
            this.model = MB.Settings.GetMineRecipe(state.model);
            SetUp(mine, model, state);
            SetUpTime();
            SetUpCharges();
        }

        void SetUpTime() {
            // Production time starts from the model's base time and is adjusted by the effects
            // service for this mine.
            SetUpTime(GameMB.EffectsService.GetBuildingProductionTime(mine, model, model.productionTime));
        }

        protected override RecipeModel GetRecipe() {
            return model;
        }

        protected override void SetUpName() {
            nameText.text = model.producedGood.DisplayName;
        }

        protected override Good GetProduct() {
            return model.producedGood.ToGood();
        }

        protected override void OnToggleClicked() {
            mine.SwitchProductionOf(recipeState);
        }

        void SetUpCharges() {
            int maxCharges = mine.GetMaxCharges(model.GetProducedGood());
            int chargesLeft = mine.GetChargesLeft(model.GetProducedGood());
            // maxValue is set before value so the slider does not clamp the charges. For example,
            // 4 left of 10 puts the bar at 4 of 10 and the text reads 4/10.
            progressBar.maxValue = maxCharges;
            progressBar.value = chargesLeft;
            progressText.text = $"{chargesLeft}/{maxCharges}";
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(ref progressText, "Charges Bar/ProgressText");
            this.EnsureComponent(ref progressBar, "Charges Bar");
        }

    }
}
