/*
 * Runs the recipes popup. The search bar delivers goods mapped to their recipes, and each good
 * gets a GlobalRecipeSlot row in a vertical layout. The popup opens on RecipesPopupRequested and
 * hides on a close request, on the hide button, or when building construction mode turns on.
 * Picking a recipe slot in any row fills the related-goods panel with that recipe's ingredient
 * groups and product, and clicking those goods starts new searches. Save and load act on workshop
 * limits, and a reset button or key returns to the all category and resets the search input.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes {
  public class RecipesPopup : Popup {
    [SerializeField] Button hideButton;
    [SerializeField] Button saveButton;
    [SerializeField] Button loadButton;
    [SerializeField] Button resetButton;
    [SerializeField] RecipesSearchBar searchBar;
    [SerializeField] LayoutGroup globalSlotsLayout;
    [SerializeField] TMP_Text currentCategoryText;
    [SerializeField] TMP_Text noRelatedGoodsText;
    [SerializeField] GoodSlotButton relatedProductSlot;
    [SerializeField] List<GlobalRecipeSlot> globalSlots;
    [SerializeField] List<RecipesCategorySlot> categoriesSlots;
    [SerializeField] List<GoodSlotButton> relatedGoodsSlots;
    [SerializeField] List<EmptySlot> relatedGoodsSpaces;

    /// <summary>
    /// Null until SetUpCategoriesSlots first runs; after that exactly one category slot is picked.
    /// </summary>
    RecipesCategorySlot currentCategorySlot;
    /// <summary>
    /// The recipe slot whose recipe fills the related-goods panel; null after ClearPick.
    /// </summary>
    IRecipeSlot currentSlot;

    /// <summary>
    /// Subscriptions use UniRx AddTo(this), so they are disposed when this component is destroyed.
    /// </summary>
    protected override void Start() {
      base.Start();

      StartButtons();
      PrepareToShow();
      PrepareForModes();

      SetUpUpdate(SelfUpdate);
    }

    void StartButtons() {
      hideButton.AddCallback(Hide);
      saveButton.AddCallback(SaveClicked);
      loadButton.AddCallback(LoadClicked);
      resetButton.AddCallback(ResetPopup);
    }

    void PrepareForModes() {
      // Only the switch into construction mode hides the popup; false emissions are filtered out.
      ModeService
        .BuildingConstructionMode
        .WhenActive(GetMainParent())
        .Where(isOn => isOn)
        .Subscribe(_ => Hide())
        .AddTo(this);
    }

    void PrepareToShow() {
      GameBlackboardService
        .RecipesPopupRequested
        .Subscribe(Show)
        .AddTo(this);

      GameBlackboardService
        .RecipesPopupCloseRequested
        .Subscribe(_ => Hide())
        .AddTo(this);
    }

    /// <summary>
    /// Categories are set up before TryInitialSearch, which picks the first category slot.
    /// CheckForReset ignores requests that carry a good, so a requested search is kept.
    /// </summary>
    void Show(RecipesPopupRequest request) {
      SetUpSearchBar();
      SetUpCategoriesSlots();
      TryInitialSearch(request.good);
      CheckForReset(request);
      AnimateShow(request.playShowAnim);
    }

    /// <summary>
    /// Searches recipes that produce the good and switches to the first category slot, which holds
    /// the null all category.
    /// </summary>
    void TryInitialSearch(GoodModel good) {
      if (good == null) {
        return;
      }

      Search(good, SearchType.Result);
      OnCategoryClicked(categoriesSlots.First());
    }

    void SetUpSearchBar() {
      searchBar.SetUp(Rebuild);
    }

    /// <summary>
    /// Slot 0 is always the all entry with a null category, and HUD-visible categories follow from
    /// index 1 in settings order. The first slot is picked only if nothing is picked yet, so a
    /// reopened popup keeps its earlier category.
    /// </summary>
    void SetUpCategoriesSlots() {
      this.GetOrCreate(categoriesSlots, 0)
        .SetUp(null, OnCategoryClicked);

      var index = 1;
      foreach (var model in MB.Settings.GoodsCategories) {
        if (!model.showOnHUD) {
          continue;
        }

        var slot = this.GetOrCreate(categoriesSlots, index++);
        slot.SetUp(model, OnCategoryClicked);
      }

      this.HideRest(categoriesSlots, index);

      if (currentCategorySlot == null) {
        OnCategoryClicked(categoriesSlots.First());
      }
    }

    void OnCategoryClicked(RecipesCategorySlot slot) {
      // Clicking the slot that is already picked does nothing; otherwise the new category is
      // pushed to the search bar.
      if (currentCategorySlot == slot) {
        return;
      }

      SetCurrentCategory(slot);
      searchBar.SetCategory(currentCategorySlot.GetCategory());
    }

    /// <summary>
    /// Unlike OnCategoryClicked, this does not pass the category to the search bar.
    /// </summary>
    void SetCurrentCategory(RecipesCategorySlot slot) { 
      if (currentCategorySlot == slot) {
        return;
      }

      currentCategorySlot?.Unpick();
      currentCategorySlot = slot;
      currentCategorySlot.Pick();

      RefreshLabelText();
    }

    void RefreshLabelText() {
      // With no category and an ingredient search, the title is the localized all label followed
      // by the ingredient label in parentheses.
      currentCategoryText.text = $"{GetCurrentCategoryText()} ({GetCurrentTypeText()})";
    }

    string GetCurrentCategoryText() {
      if (currentCategorySlot?.GetCategory() == null) {
        return GetText("GameUI_RecipesPopup_Categories_All");
      }

      return currentCategorySlot
        .GetCategory()
        .displayName.Text;
    }

    string GetCurrentTypeText() {
      return searchBar.GetSearchType() == SearchType.Ingredient
        ? GetText("GameUI_RecipesPopup_SearchType_Ingredient")
        : GetText("GameUI_RecipesPopup_SearchType_Result");
    }

    /// <summary>
    /// Called by the search bar with each good's name mapped to its recipes. The old pick is
    /// cleared because SetUp on each row returns its recipe slots to the pool. If exactly one row
    /// results, it is expanded, which picks its first recipe.
    /// </summary>
    void Rebuild(Dictionary<string, List<RecipeData>> data) {
      RebuildRecipesSlots(data);

      ClearPick();

      CheckForInitialPick();
      RefreshLabelText();
    }

    void CheckForInitialPick() {
      // With exactly one active row, that row is the first, since rows are filled from index 0.
      if (globalSlots.Count(s => s.ActiveSelf) != 1) {
        return;
      }

      globalSlots.First().Expand();
    }

    void RebuildRecipesSlots(Dictionary<string, List<RecipeData>> data) {
      var index = 0;
      foreach (var pair in data) {
        var slot = this.GetOrCreate(globalSlots, index++);
        // RebuildLayout is each row's resize callback, so expanding or collapsing a row forces the
        // outer layout to recalculate at once.
        slot.SetUp(pair.Key, pair.Value, searchBar.GetSearchType(), RebuildLayout, OnSlotInteraction);
      }

      this.HideRest(globalSlots, index);
    }

    void RebuildLayout() {
      LayoutRebuilder.ForceRebuildLayoutImmediate(globalSlotsLayout.GetRectTransform());
    }

    /// <summary>
    /// Each required-goods set of the recipe is one group, and a spacer comes before every group
    /// except the first. With groups [A, B] and [C], the loop handles A, B, a spacer, then C.
    /// Spacer and slot indices count separately.
    /// </summary>
    void RebuildRelatedGoods(WorkshopRecipeModel recipe) {
      var spaceIndex = 0;
      var slotIndex = 0;

      var allGoods = GetGoodsRelatedTo(recipe);

      for (var i = 0; i < allGoods.Count; i++) {
        if (i > 0) {
          this.GetOrCreate(relatedGoodsSpaces, spaceIndex++).ActivateAsLast();
        }

        foreach (var model in allGoods[i]) {
          var slot = this.GetOrCreate(relatedGoodsSlots, slotIndex++);
          slot.SetUpActive(GetRelatedGoodFrom(model), OnRelatedIngredientClicked);
          slot.SetAsLast();
        }
      }

      RebuildRelatedProduct(recipe);

      this.HideRest(relatedGoodsSpaces, spaceIndex);
      this.HideRest(relatedGoodsSlots, slotIndex);

      SwitchNoRelatedGoodsText(false);
    }

    /// <summary>
    /// The product slot shows the produced good with its current amount in main storage.
    /// </summary>
    void RebuildRelatedProduct(WorkshopRecipeModel recipe) {
      relatedProductSlot.SetUpActive(new(recipe.producedGood.Name, StorageService.Main.GetAmount(
          recipe.producedGood.Name)),
        OnRelatedProductClicked
      );
    }

    Good GetRelatedGoodFrom(GoodModel model) {
      return new(model.Name, StorageService.Main.GetAmount(model.Name));
    }

    List<List<GoodModel>> GetGoodsRelatedTo(WorkshopRecipeModel recipe) {
      var list = new List<List<GoodModel>>();
      foreach (var set in recipe.requiredGoods) {
        list.Add(set
          .goods
          .Select(g => g.good)
          .ToList());
      }

      return list;
    }

    /// <summary>
    /// Clicking an ingredient searches for recipes that produce it.
    /// </summary>
    void OnRelatedIngredientClicked(GoodSlotButton slot) {
      Search(MB.Settings.GetGood(slot.GetGood()), SearchType.Result);
    }

    /// <summary>
    /// Clicking the product searches for recipes that use it as an ingredient.
    /// </summary>
    void OnRelatedProductClicked(GoodSlotButton slot) {
      Search(MB.Settings.GetGood(slot.GetGood()), SearchType.Ingredient);
    }

    void Search(GoodModel good, SearchType type) {
      // The search goes through the search bar using the good's display name text.
      searchBar.SearchGood(good.displayName.Text, type);
    }

    protected override GameObject GetMainParent() {
      return content.gameObject;
    }

    /// <summary>
    /// Picking the same slot again is ignored, compared by reference. A new pick unpicks the old
    /// slot and rebuilds the related-goods panel from the new slot's recipe.
    /// </summary>
    void OnSlotInteraction(IRecipeSlot slot) {
      if (ReferenceEquals(slot, currentSlot)) {
        return;
      }

      currentSlot?.Unpick();
      currentSlot = slot;
      currentSlot.Pick();

      RebuildRelatedGoods(slot.GetRecipe());
    }

    void ClearPick() {
      currentSlot?.Unpick();
      currentSlot = null;

      HideRelatedGoods();
    }

    void HideRelatedGoods() {
      relatedProductSlot.SetActive(false);
      this.HideRest(relatedGoodsSlots, 0);

      SwitchNoRelatedGoodsText(true);
    }

    void SwitchNoRelatedGoodsText(bool isOn) {
      noRelatedGoodsText.SetActive(isOn);
    }

    /// <summary>
    /// The closed event is published before the base hide runs.
    /// </summary>
    public override void Hide() {
      DispatchHideEvent();
      base.Hide();
    }

    void DispatchHideEvent() {
      GameBlackboardService
        .RecipesPopupClosed
        .OnNext(Unit.Default);
    }

    void SaveClicked() {
      WorkshopsService.SaveLimits();
    }

    void LoadClicked() {
      // After the limits are loaded, the search bar is set up again with Rebuild as its callback.
      WorkshopsService.LoadLimits();
      SetUpSearchBar();
    }

    void SelfUpdate() {
      if (!IsShown()) {
        return;
      }

      // ignoreLock is true so the reset key works while this popup is open; the IsShown check
      // above keeps it from firing when the popup is closed.
      if (MB.InputService.WasTriggered(MB.InputConfig.ResetRecipesPopup, ignoreLock: true)) {
        ResetPopup();
      }
    }

    /// <summary>
    /// Returns to the all category without passing it to the search bar, then resets the search bar
    /// input.
    /// </summary>
    void ResetPopup() {
      SetCurrentCategory(categoriesSlots.First());
      searchBar.ResetInput();
    }

    void CheckForReset(RecipesPopupRequest request) {
      // Requests that name a good never reset. Others reset only when the client's auto-reset
      // preference is on.
      if (request.good == null && MB.ClientPrefsService.AutoResetRecipesPopup.Value) {
        ResetPopup();
      }
    }

    protected override void EditorSetUp() {
      base.EditorSetUp();

      this.EnsureComponent(hideButton, out hideButton, "Content/CloseButton");
      this.EnsureComponent(saveButton, out saveButton, "Content/SaveButton");
      this.EnsureComponent(loadButton, out loadButton, "Content/LoadButton");
      this.EnsureComponent(resetButton, out resetButton, "Content/ResetButton");
      this.EnsureComponent(searchBar, out searchBar, "Content/Recipes/SearchBar");
      this.EnsureComponent(
        globalSlotsLayout,
        out globalSlotsLayout,
        "Content/Recipes/Scroll/Viewport/Content"
      );
      this.EnsureComponent(
        currentCategoryText,
        out currentCategoryText,
        "Content/Recipes/BG_Header/Title"
      );
      this.EnsureComponent(noRelatedGoodsText, out noRelatedGoodsText, "Content/RelatedGoods/NoneText");
      this.EnsureComponent(
        relatedProductSlot,
        out relatedProductSlot,
        "Content/RelatedGoods/BG_Header 2/ProductSlot"
      );
      this.EnsureArray(globalSlots, out globalSlots);
      this.EnsureArray(categoriesSlots, out categoriesSlots);
      this.EnsureArray(
        relatedGoodsSlots,
        out relatedGoodsSlots,
        "Content/RelatedGoods/Slots"
      );
      this.EnsureArray(
        relatedGoodsSpaces,
        out relatedGoodsSpaces,
        "Content/RelatedGoods/Slots"
      );
    }
  }
}
