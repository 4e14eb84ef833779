/*
 * Completes after one won game at sufficient difficulty whose resolved relics satisfy a count
 * condition. Each resolved relic record is mapped back to its RelicModel through settings, then
 * filtered by minimum danger level and an optional category. The resulting count is compared with
 * relicsAmount using amountOperator.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Relics Solved")]
  public class WinGamesWithRelicsSolvedGoalModel : GoalModel
  {
    [SerializeField] int relicsAmount;
    /// <summary>
    /// Defaults to MoreThen; AmountMatch performs the comparison this operator selects.
    /// </summary>
    [SerializeField] AmountOperator amountOperator = AmountOperator.MoreThen;
    [SerializeField] DangerLevel minLevel;
    /// <summary>
    /// When left null, relics with any label count.
    /// </summary>
    [AllowedNull]
    public LabelModel relicCategory;

    protected override string GetDescriptionInfo =>
      $"{{0}} - relics amount, {{1}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, relicsAmount, GetDifficultyName());

    /// <summary>
    /// The denominator of one reflects that a single qualifying win completes the goal.
    /// </summary>
    public override float GetMetaProgress(GoalState state) => state.amount / 1f;

    public override string GetMetaProgressText(GoalState state) => $"{state.amount}/1";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      return $"{GetGameplayAmount()}/{relicsAmount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= 1;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!HasEnoughRelics()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasEnoughRelics() =>
      AmountMatch(GetGameplayAmount(), relicsAmount, amountOperator);

    /// <summary>
    /// Reads the game's resolved-relic stats rather than relics currently standing on the map.
    /// </summary>
    private int GetGameplayAmount() =>
      SO.StateService.Stats.relicsResolved.Count(r => IsMatching(SO.Settings.GetRelic(r.model)));

    private bool IsMatching(RelicModel relic)
    {
      // Relics whose danger level is below minLevel are excluded, with the enum ordering deciding
      // the comparison.
      if (minLevel > relic.dangerLevel)
        return false;
      return relicCategory == null || relic.label == relicCategory;
    }
  }
}
