/*
 * Draws one institution recipe: the need it serves and, for recipes that consume goods, a picker
 * of the required goods followed by an equals sign. SetUp loads the recipe model from settings
 * before handing it to the base class, because GetRecipe and the name override read model. Picking
 * another good changes the institution's ingredient for this recipe and redraws the picker from
 * the institution's cache.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View.HUD;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI {
    public class InstitutionRecipeSlot : BaseRecipeSlot {

        [SerializeField] GoodsSetSlot setSlot;
        [SerializeField] NeedSlot needSlot;
        [SerializeField] GameObject equalSign;

        Institution institution;
        InstitutionRecipeState state;
        InstitutionRecipeModel model;

        readonly HashSet<string> pickedGoods = new HashSet<string>();

        public void SetUp(Institution institution, InstitutionRecipeState state) {

            this.institution = institution;
            this.state = state;

            SetUpModel();
            SetUpBaseClass();
            SetUpSetSlot();

            SetActive(true);

        }

        protected override RecipeModel GetRecipe() {
            return model;
        }

        void SetUpModel() {
            model = MB.Settings.GetInstitutionRecipe(state.model);
        }

        void SetUpBaseClass() {
            SetUp(institution, model, state);
        }

        protected override void SetUpName() {
            nameText.text = model.servedNeed.DisplayName;
        }

        void SetUpSetSlot() {

            if(!model.isGoodConsumed) {
                setSlot.SetActive(false);
                equalSign.SetActive(false);
                return;
            }

            // The picked good comes from the institution's needs cache for the served need, so the
            // picker reflects the institution's state rather than anything kept in this slot.
            setSlot.SetUpActive(model.requiredGoods, GetPickedGood(), 0, pickedGoods, OnGoodChanged);
            equalSign.SetActive(true);

        }

        Good GetPickedGood() {
            return institution.needsCache[model.servedNeed].good;
        }

        void OnGoodChanged(int index, int pickedGood) {
            institution.ChangeIngredientFor(state, pickedGood);
            SetUpSetSlot();
        }

        protected override void SetUpGood() {
            needSlot.SetUp(model.servedNeed);
        }

        protected override Good GetProduct() {
            // An institution serves a need instead of producing a good, so there is no product to
            // report.
            return Good.None;
        }

        protected override void OnToggleClicked() {
            institution.SwitchProductionOf(state);
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(ref setSlot, "Slots/GoodsSetSlot");
            this.EnsureComponent(ref needSlot, "Slots/NeedSlot");
            this.EnsureComponent(ref equalSign, "Slots/Equal");
        }

    }
}
