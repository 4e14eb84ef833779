/*
 * Drives the goals popup. A blackboard request opens it; opening passes Rebuild to the search bar
 * as its result callback and builds the category tabs from settings. Picking a tab hands its
 * category to the search bar, which filters and sorts goal states and returns them to Rebuild,
 * which fills the goal slots. The search bar's callback has to be set before the first tab is
 * picked, because picking a tab runs the search at once. Hiding publishes the closed event before
 * the base hide runs.
 */
using Rendania.Model.Goals;
using Rendania.View.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.WorldMap.UI.Goals
{
  public class GoalsPopup : Popup
  {
    [SerializeField] private Button hideButton;
    [SerializeField] private GoalsSearchBar searchBar;
    [SerializeField] private List<GoalSlot> slots;
    [SerializeField] private List<GoalsCategorySlot> categoriesSlots;

    /// <summary>
    /// Tab that is currently highlighted; it stays null until the first opening picks one, and it
    /// keeps its value across later openings.
    /// </summary>
    private GoalsCategorySlot currentCategorySlot;

    protected override void Start()
    {
      base.Start();

      StartButtons();
      PrepareForEvents();
    }

    #region Setup
    private void StartButtons()
    {
      hideButton.AddCallback(Hide);
    }
    private void PrepareForEvents()
    {
      MB.BlackboardService.GoalsPopupRequested
        .WhenActive(this)
        .Subscribe(Show)
        .AddTo(this);

      // Refresh invokes the callback that Show passes to the search bar, so a rebuild on reward
      // depends on the popup having been shown at least once.
      MB.GoalsService.OnGoalRewarded
        .WhenActive(GetMainParent())
        .Subscribe(searchBar.Refresh)
        .AddTo(this);
    }
    #endregion

    #region Show
    private void Show(bool playShowAnim)
    {
      // Must come before the category setup, because picking the first tab calls SetCategory,
      // which refreshes through this callback.
      SetUpSearchBar();
      SetUpCategoriesSlots();
      AnimateShow(playShowAnim);
    }

    private void SetUpSearchBar() =>
      searchBar.SetUp(Rebuild);

    private void SetUpCategoriesSlots()
    {
      // Slot 0 carries a null category, which the search bar's category check treats as matching
      // every goal.
      this
        .GetOrCreate(categoriesSlots, 0)
        .SetUp(null, OnCategoryClicked);

      int i = 1;
      foreach (var category in GetAllCategories())
      {
        this
          .GetOrCreate(categoriesSlots, i++)
          .SetUp(category, OnCategoryClicked);
      }

      // The legacy tab stays in the list of tabs, but it is shown only while at least one stored
      // goal state is flagged as legacy.
      TryToHideLegacyButton();
      this.HideRest(categoriesSlots, i);

      // Only the first opening picks slot 0, and that pick also runs the first query.
      if (currentCategorySlot == null)
        OnCategoryClicked(categoriesSlots.First());
    }

    private void TryToHideLegacyButton()
    {
      categoriesSlots
        .Find(cs => cs.GetCategory() == MB.Settings.goalsConfig.legacyCategory)
        .SetActive(MB.MetaStateService.Goals.goals.Any(g => g.isLegacy));
    }

    /// <summary>
    /// Cycle goals get no tab, and a label shared by several goals yields one tab. Ordering by the
    /// boolean moves the legacy label to the end, because false sorts before true.
    /// </summary>
    private System.Collections.Generic.IEnumerable<Rendania.Model.LabelModel> GetAllCategories() =>
      MB.Settings.goals
        .Where(g => !g.isCycleGoal)
        .Select(g => g.label)
        .Distinct()
        .OrderBy(l => l == MB.Settings.goalsConfig.legacyCategory);

    private void OnCategoryClicked(GoalsCategorySlot slot)
    {
      // Clicking the tab that is already picked does nothing, so no extra query runs.
      if (currentCategorySlot == slot)
        return;

      currentCategorySlot?.Unpick();
      currentCategorySlot = slot;
      currentCategorySlot.Pick();

      searchBar.SetCategory(currentCategorySlot.GetCategory());
    }
    #endregion

    #region Rebuild
    private void Rebuild(System.Collections.Generic.List<GoalState> goals)
    {
      int i = 0;
      foreach (var goal in goals)
      {
        this
          .GetOrCreate(slots, i++)
          .SetUp(goal, MB.Settings.GetGoal(goal.model));
      }

      this.HideRest(slots, i);
    }
    #endregion

    protected override GameObject GetMainParent() =>
      content.gameObject;

    #region Hide
    public override void Hide()
    {
      FireHideEvents();
      base.Hide();
    }

    private void FireHideEvents() =>
      MB.BlackboardService.GoalsPopupClosed.OnNext(Unit.Default);
    #endregion

    #region Editor
    protected override void EditorSetUp()
    {
      base.EditorSetUp();

      this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
      this.EnsureComponent(searchBar, out searchBar, "Content/SearchBar");
      this.EnsureArray(slots, out slots);
      this.EnsureArray(categoriesSlots, out categoriesSlots);
    }
    #endregion
  }
}
