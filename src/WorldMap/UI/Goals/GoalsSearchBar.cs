/*
 * Holds the goal search state: a lowercased text query, a sort order and a category. It turns that
 * state into a filtered, sorted list of goal states and hands the list to the callback given in
 * SetUp. Ending a text edit, changing the dropdown, setting a category, clearing and SearchGoals
 * each update one part of the state and then call Refresh, which runs the query for the current
 * order type. SetUp must be called before any refresh, because Refresh invokes the stored callback
 * directly.
 */
using Rendania.Model;
using Rendania.Model.Goals;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.Goals
{
  public class GoalsSearchBar : GameMB
  {
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private TMP_Dropdown typeDropdown;
    [SerializeField] private Button clearButton;

    private string query;
    private OrderType type;
    private LabelModel currentCategory;
    private Action<List<GoalState>> resultCallback;

    private void Start()
    {
      PrepareDropdown();
      PrepareForInput();
      StartButtons();
    }

    #region Setup
    private void StartButtons()
    {
      clearButton.AddCallback(OnClearButtonClicked);
    }
    private void PrepareDropdown()
    {
      // The option order must match OrderType, because the dropdown index is cast straight to it;
      // the fourth option is the Tracked order.
      typeDropdown.options = new List<TMP_Dropdown.OptionData>
      {
        new TMP_Dropdown.OptionData(GetText("GameUI_GoalsPopup_OrderType_Recommended")),
        new TMP_Dropdown.OptionData(GetText("GameUI_GoalsPopup_OrderType_Progress")),
        new TMP_Dropdown.OptionData(GetText("GameUI_GoalsPopup_OrderType_Alphabetical")),
        new TMP_Dropdown.OptionData(GetText("Label_DeedsTracked")),
        new TMP_Dropdown.OptionData(GetText("GameUI_GoalsPopup_OrderType_Achieves")),
      };
    }

    private void PrepareForInput()
    {
      inputField.onEndEdit.AddListener(OnInputChanged);
      typeDropdown.onValueChanged.AddListener(OnTypeChanged);
    }
    #endregion

    #region API
    public void SetUp(Action<List<GoalState>> resultCallback)
    {
      this.resultCallback = resultCallback;
    }

    public void SetCategory(LabelModel category)
    {
      currentCategory = category;
      Refresh();
    }
    #endregion

    #region Change handling
    private void OnTypeChanged(int index)
    {
      // Ignores repeated values, including the change event raised when SearchGoals sets the
      // dropdown after it has already updated the type.
      if ((int)type == index)
        return;

      type = (OrderType)index;
      Refresh();
    }

    private void OnInputChanged(string text)
    {
      // The comparison uses the lowercased text, so entering "Farm" after "farm" does not query
      // again.
      if (query == text.ToLower())
        return;

      ExecuteNewQuerry(text);
    }

    private void ExecuteNewQuerry(string text)
    {
      query = text.ToLower();
      Refresh();
    }

    public void Refresh() =>
      resultCallback.Invoke(GetQuery());
    #endregion

    #region Query
    private List<GoalState> GetQuery() =>
      type switch
      {
        OrderType.Recommended => GetRecommendedQuery(),
        OrderType.Progress => GetProgressQuery(),
        OrderType.Alphabetical => GetAlphabeticalQuery(),
        OrderType.Tracked => GetTrackedQuery(),
        OrderType.Achieves => GetAchievesQuery(),
        _ => throw new NotImplementedException(type.ToString()),
      };

    private List<GoalState> GetRecommendedQuery() =>
      MB.MetaStateService.Goals.goals
        .Where(Match)
        .OrderByDescending(g => g.completed && !g.rewarded)
        .ThenBy(g => g.completed)
        .ThenBy(g => GetModel(g).order)
        .ThenBy(g => GetModel(g).displayName.Text)
        .ToList();

    private List<GoalState> GetProgressQuery() =>
      MB.MetaStateService.Goals.goals
        .Where(Match)
        .OrderByDescending(g => g.completed && !g.rewarded)
        .ThenBy(g => g.completed)
        .ThenByDescending(g => GetModel(g).GetMetaProgress(g))
        .ThenBy(g => GetModel(g).displayName.Text)
        .ToList();

    private List<GoalState> GetAlphabeticalQuery() =>
      MB.MetaStateService.Goals.goals
        .Where(Match)
        .OrderBy(g => GetModel(g).displayName.Text)
        .ToList();

    private List<GoalState> GetTrackedQuery() =>
      MB.MetaStateService.Goals.goals
        .Where(Match)
        .OrderByDescending(g => g.tracked)
        .ThenByDescending(g => g.completed && !g.rewarded)
        .ThenBy(g => g.completed)
        .ThenByDescending(g => GetModel(g).GetMetaProgress(g))
        .ThenBy(g => GetModel(g).displayName.Text)
        .ToList();

    private List<GoalState> GetAchievesQuery() =>
      MB.MetaStateService.Goals.goals
        .Where(Match)
        .OrderByDescending(g => GetModel(g).isAchiv)
        .ThenByDescending(g => g.completed && !g.rewarded)
        .ThenBy(g => g.completed)
        .ThenByDescending(g => GetModel(g).GetMetaProgress(g))
        .ThenBy(g => GetModel(g).displayName.Text)
        .ToList();


    private bool Match(GoalState state)
    {
      var model = GetModel(state);

      // A goal passes when it is in the current category and the query matches either its display
      // name or its description.
      return CategoryMatch(model)
        && (ContentMatch(model.displayName.Text) || ContentMatch(model.Description));
    }

    private bool CategoryMatch(GoalModel model) =>
      currentCategory == null || model.label == currentCategory;

    private bool ContentMatch(string displayName)
    {
      if (query.IsNone())
        return true;

      // The match works in both directions: the text contains the query, or the query contains the
      // whole text.
      return ContainsOrdinal(displayName, query)
        || ContainsOrdinal(this.query, displayName);
    }

    /// <summary>
    /// A null source gives a null index, and comparing null with 0 is false, so null text never
    /// matches.
    /// </summary>
    private bool ContainsOrdinal(string source, string toCheck) =>
      source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;

    private GoalModel GetModel(GoalState state) =>
      MB.Settings.GetGoal(state.model);
    #endregion

    public void SearchGoals(string name, OrderType type)
    {
      // The type is set before the dropdown value so that OnTypeChanged sees no change, and the
      // single refresh comes from ExecuteNewQuerry.
      this.type = type;
      typeDropdown.value = (int)type;
      inputField.text = name;
      ExecuteNewQuerry(name);
    }

    public OrderType GetSearchType() => type;

    /// <summary>
    /// Clears only the text and keeps the current order type.
    /// </summary>
    private void OnClearButtonClicked() => SearchGoals("", type);

    public enum OrderType
    {
      Recommended,
      Progress,
      Alphabetical,
      Tracked,
      Achieves
    }
  }
}
