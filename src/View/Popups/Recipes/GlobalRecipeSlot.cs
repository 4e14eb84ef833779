/*
 * Shows one good's row in the recipes popup: its icon, name, stored amount, per-grade recipe
 * counts and, for result searches only, a global production limit, plus a collapsible list of the
 * recipes tied to that good. SetUp stores the good, its recipe data, the search type and two
 * callbacks, then leaves the row collapsed. Expanding fills pooled workshop slots for recipes with
 * a built workshop and preview slots for the rest, resizes the list, reports the change through
 * the resize callback and hands the first active slot to the interaction callback. Collapsing
 * returns every pooled slot and empties both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes {
  public class GlobalRecipeSlot : GameMB {
    [SerializeField] Image icon;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text amountText;
    [SerializeField] Button expandButton;
    [SerializeField] Image expandButtonIcon;
    [SerializeField] Transform slotsParent;
    [SerializeField] SimpleVerticalResizer resizer;
    [SerializeField] GlobalRecipeLimitPanel limitPanel;
    [SerializeField] List<RecipesGradeSlot> gradesSlots;

    [Header("Manual Refs")]
    [SerializeField] RecipesPopupWorkshopSlot recipeSlotPrefab;
    [SerializeField] RecipesPopupWorkshopPreviewSlot recipePreviewSlotPrefab;

    string good;
    /// <summary>
    /// Tells whether pooled recipe slots are in use; OnGlobalLimitChanged uses it to choose between
    /// updating slots and updating workshops directly.
    /// </summary>
    bool isExpanded;
    List<RecipeData> recipes;
    SearchType type;
    Action resizeCallback;
    Action<IRecipeSlot> interactionCallback;

    /// <summary>
    /// Slots taken from the pool for this row; the slot at index i serves the i-th recipe that has
    /// a workshop, or for the preview list, the i-th recipe without one.
    /// </summary>
    readonly List<RecipesPopupWorkshopSlot> usedSlots = new();
    readonly List<RecipesPopupWorkshopPreviewSlot> usedPreviewSlots = new();

    void Start() {
      StartExpandButton();
    }

    void StartExpandButton() {
      expandButton.AddCallback(OnExpandClicked);
    }

    /// <summary>
    /// Must run before the row is expanded, since building slots reads the stored fields. The
    /// callbacks are stored before HideRecipes because its Resize(0) invokes resizeCallback; that
    /// call also returns slots left over from an earlier good, so a reused row starts empty.
    /// </summary>
    public void SetUp(
      string good,
      List<RecipeData> recipes,
      SearchType type,
      Action resizeCallback,
      Action<IRecipeSlot> interactionCallback
    ) {
      this.good = good;
      this.recipes = recipes;
      this.type = type;
      this.resizeCallback = resizeCallback;
      this.interactionCallback = interactionCallback;

      isExpanded = false;

      SetUpIcon();
      SetUpName();
      SetUpAmount();

      SetUpLimit();
      SetUpGrades();

      HideRecipes();

      AdjustButtonRotation();

      SetActive(true);
    }

    void SetUpIcon() {
      icon.sprite = MB.Settings.GetGoodIcon(good);
    }

    void SetUpName() {
      nameText.SetText(MB.Settings.GetGood(good).displayName);
    }

    void SetUpAmount() {
      amountText.text = StorageService.Main.GetAmount(good).ToString();
    }

    void SetUpLimit() {
      // Ingredient searches get no limit panel and no limit-changed callback.
      if (type != SearchType.Result) {
        limitPanel.SetActive(false);
        return;
      }

      limitPanel.SetUp(WorkshopsService.GetGlobalLimitFor(good), OnGlobalLimitChanged);
    }

    /// <summary>
    /// One badge per configured grade, in settings order; a grade with no recipes for this good
    /// still gets a badge, showing 0.
    /// </summary>
    void SetUpGrades() {
      var index = 0;
      foreach (var model in MB.Settings.recipesGrades) {
        var slot = this.GetOrCreate(gradesSlots, index++);
        slot.SetUp(model, CountRecipesWithGrade(model));
      }

      this.HideRest(gradesSlots, index);
    }

    /// <summary>
    /// Scans the whole recipe list once per grade.
    /// </summary>
    int CountRecipesWithGrade(RecipeGradeModel grade) {
      return recipes.Count(data => data.model.grade == grade);
    }

    /// <summary>
    /// When expanded, each used workshop slot receives the new limit; when collapsed no slots
    /// exist, so the workshops are changed directly, skipping recipes without a workshop and states
    /// whose limit is local. The global value is stored last in both cases.
    /// </summary>
    void OnGlobalLimitChanged(int globalLimit) {
      if (isExpanded) {
        foreach (var slot in usedSlots) {
          slot.OnGlobalLimitChanged(globalLimit);
        }
      }
      else {
        foreach (var data in recipes) {
          if (data.workshop == null || data.state.isLimitLocal) {
            continue;
          }

          data.workshop.ChangeLimitFor(data.state, globalLimit, false);
        }
      }

      WorkshopsService.SetGlobalLimitFor(good, globalLimit);
    }

    /// <summary>
    /// The active-slot count drives the height: two built workshops and one preview give Resize(3).
    /// </summary>
    public void ShowRecipes() {
      SetUpRecipesSlots();
      SetUpRecipesPreviewSlots();
      Resize(CountActiveSlots());

      PickFirstActive();
    }

    /// <summary>
    /// A workshop slot wins over any preview slot; if neither list has an active slot, the callback
    /// is not called.
    /// </summary>
    void PickFirstActive() {
      var slot = usedSlots.FirstOrDefault(u => u.ActiveSelf);
      if (slot != null) {
        interactionCallback(slot);
        return;
      }

      var previewSlot = usedPreviewSlots.FirstOrDefault(u => u.ActiveSelf);
      if (previewSlot != null) {
        interactionCallback(previewSlot);
        return;
      }
    }

    int CountActiveSlots() {
      return usedSlots.Count(u => u.ActiveSelf) + usedPreviewSlots.Count(u => u.ActiveSelf);
    }

    /// <summary>
    /// Only recipes with a workshop consume an index, so a recipe with a null workshop leaves no
    /// gap among the slots.
    /// </summary>
    void SetUpRecipesSlots() {
      var index = 0;
      foreach (var data in recipes) {
        if (data.workshop == null) {
          continue;
        }

        var slot = GetWorkshopSlot(index++);
        slot.SetUp(data.workshop, data.state, interactionCallback);
      }

      this.HideRest(usedSlots, index);
    }

    void SetUpRecipesPreviewSlots() {
      var index = 0;
      foreach (var data in recipes) {
        if (data.workshop != null) {
          continue;
        }

        var slot = GetWorkshopPreviewSlot(index++);
        slot.SetUp(data.workshopModel, data.model, interactionCallback);
      }

      this.HideRest(usedPreviewSlots, index);
    }

    /// <summary>
    /// Every slot, hidden or not, goes back to its prefab's pool before the lists are cleared;
    /// clearing first would drop the references without returning them.
    /// </summary>
    public void HideRecipes() {
      foreach (var slot in usedSlots) {
        PoolService.Return(recipeSlotPrefab, slot);
      }

      foreach (var slot in usedPreviewSlots) {
        PoolService.Return(recipePreviewSlotPrefab, slot);
      }

      Resize(0);
      usedSlots.Clear();
      usedPreviewSlots.Clear();
    }

    void Resize(int slots) {
      resizer.Resize(slots);
      resizeCallback();
    }

    /// <summary>
    /// Reuses the slot already held at this index. Otherwise it takes one from the pool under
    /// slotsParent, keeps its local x and y, zeroes z and sets the scale to one.
    /// </summary>
    RecipesPopupWorkshopSlot GetWorkshopSlot(int index) {
      if (usedSlots.Count > index) {
        return usedSlots[index];
      }

      var slot = PoolService.Get(recipeSlotPrefab, slotsParent);
      slot.transform.localPosition = new(slot.transform.localPosition.x, slot.transform.localPosition.y, 0);
      slot.transform.localScale = Vector3.one;

      usedSlots.Add(slot);

      return slot;
    }

    RecipesPopupWorkshopPreviewSlot GetWorkshopPreviewSlot(int index) {
      if (usedPreviewSlots.Count > index) {
        return usedPreviewSlots[index];
      }

      var slot = PoolService.Get(recipePreviewSlotPrefab, slotsParent);
      slot.transform.localPosition = new(slot.transform.localPosition.x, slot.transform.localPosition.y, 0);
      slot.transform.localScale = Vector3.one;

      usedPreviewSlots.Add(slot);

      return slot;
    }

    /// <summary>
    /// Behaves like a click, so it toggles: on an already expanded row it collapses.
    /// </summary>
    public void Expand() {
      OnExpandClicked();
    }

    void OnExpandClicked() {
      isExpanded = !isExpanded;
      AdjustButtonRotation();

      if (isExpanded) {
        ShowRecipes();
      }
      else {
        HideRecipes();
      }
    }

    void AdjustButtonRotation() {
      // The icon is set to 90 degrees when expanded and -90 degrees when collapsed.
      expandButtonIcon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, isExpanded ? 90 : -90));
    }

    void EditorSetUp() {
      this.EnsureComponent(icon, out icon, "Result/Icon");
      this.EnsureComponent(nameText, out nameText, "Name/Text");
      this.EnsureComponent(amountText, out amountText, "Amount/Text");
      this.EnsureComponent(resizer, out resizer, "Recipes");
      this.EnsureComponent(slotsParent, out slotsParent, "Recipes");
      this.EnsureComponent(limitPanel, out limitPanel, "Limit");
      this.EnsureComponent(expandButton, out expandButton, "Recipes/Button");
      this.EnsureComponent(expandButtonIcon, out expandButtonIcon, "Recipes/Button/Icon");

      this.EnsureArray(gradesSlots, out gradesSlots);
    }
  }
}
