/*
 * Base class for goal assets. It holds shared configuration such as icon, texts, order, rewards,
 * an optional minimum difficulty and achievement ids, and it defines the members subclasses must
 * implement. Callers pass a GoalState to the overrides: GameFinished and the subclass event hooks
 * write its counters, while IsCompleted only evaluates them. Helpers limit progress to runs whose
 * biome difficulty index reaches minDifficulty, and supply the N/A and done texts used in progress
 * displays.
 */
using Rendania.Apps.Meta;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using UnityEngine;

namespace Rendania.Model.Goals
{
  public abstract class GoalModel : SO, IModel, ITextArgSource
  {
    protected const string NoDynamicArgsLabel = "No dynamic arguments";

    public Sprite icon;
    public bool isActive = true;
    [AllowedNull]
    public string iconText;
    public LocaText displayName;
    public bool formatDescription;
    [SerializeField]
    protected LocaText description;
    public int order;
    public bool resetWithCycle = true;
    public bool isCycleGoal;
    public bool isInDemo;
    public bool isLegacy;
    [Header("Optional")]
    [AllowedNull]
    public DifficultyModel minDifficulty;
    public LabelModel label;
    public MetaRewardModel[] rewards;

    [Header("Achivs")]
    public bool isAchiv;
    [SerializeField]
    private string achivId;
    /// <summary>
    /// Only for microsoft store platform
    /// </summary>
    [SerializeField]
    private int msAchivId;

    public Configs.GoalsConfig Config => SO.Settings?.goalsConfig;
    bool IModel.IsActive => isActive;
    protected abstract string GetDescriptionInfo { get; }

    /// <summary>
    /// When formatDescription is off, the raw localized text is shown and the subclass formatter is
    /// never called.
    /// </summary>
    public string Description =>
        formatDescription ? GetDescription() : description.Text;

    public string DisplayNameKey => displayName.key;

    public abstract bool IsCompleted(GoalState state);
    protected abstract string GetDescription();
    public abstract float GetMetaProgress(GoalState state);
    public abstract string GetMetaProgressText(GoalState state);
    public abstract void GameFinished(GoalState state, bool hasWon);

    public virtual void OnGameReset(GoalState state) { }

    /// <summary>
    /// By default, in-game progress shows the meta progress text, replaced by N/A when the run's
    /// difficulty is below minDifficulty.
    /// </summary>
    public virtual string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();

      return GetMetaProgressText(state);
    }

    protected bool IsSufficientDifficulty()
    {
      // With no minimum difficulty set, every run qualifies.
      if (minDifficulty == null)
        return true;

      return SO.BiomeService.DifficultyIndex >= minDifficulty.index;
    }

    protected string GetDifficultyName()
    {
      return minDifficulty == null ? null : minDifficulty.GetDisplayName();
    }

    protected string GetNAText()
    {
      return GetText(Texts.NA);
    }

    protected string GetDoneText()
    {
      return GetText("GameUI_Orders_Done");
    }

    public void VerifyCompletion(GoalState state)
    {
      // States that are already rewarded or completed are left alone, so this method can only
      // switch completed on, never off.
      if (state.rewarded || state.completed)
        return;

      state.completed = IsCompleted(state);
    }

    public virtual bool IsUnlocked()
    {
      return true;
    }

    public string GetPlatformAchivId()
    {
      // The Microsoft build returns the numeric msAchivId as a string, and every other platform
      // returns achivId.
      return SO.Build.platform == Configs.BuildPlatform.Microsoft ? msAchivId.ToString() : achivId;
    }

    string DescriptionPreview => GetDescriptionPreview();
    protected string NewName { get => Name; set => Rename(value); }

    string GetDescriptionPreview()
    {
      // Formatting can throw, for example when a referenced field is still null, so the preview
      // falls back to a placeholder string.
      try
      {
        return Description;
      }
      catch
      {
        return "- fill missing elements -";
      }
    }

    string ITextArgSource.GetDescription()
    {
      return Description;
    }

    string ITextArgSource.GetAmountText()
    {
      return null;
    }

    string ITextArgSource.GetRawAmountText()
    {
      return null;
    }

    public virtual string GetDynamicText(int index)
    {
      return null;
    }

  }

}
