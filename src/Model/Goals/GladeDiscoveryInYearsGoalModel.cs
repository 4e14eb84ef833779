/*
 * Completes once a single won game includes at least gladesAmount qualifying glade discoveries
 * made no later than year maxYears. During play, discoveries are tallied in inGameProgress.
 * GameFinished either turns a qualifying win into a permanent amount of 1 or clears the tally, and
 * OnGameReset also clears the tally while the goal is unfinished. As a result, amount works as a
 * 0/1 flag.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Glade Discovery In Years")]
  public class GladeDiscoveryInYearsGoalModel : GoalModel
  {
    public int gladesAmount;
    public int maxYears;
    public DangerLevel danger;

    protected override string GetDescriptionInfo => "{0} - glades, {1} - years, {2} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          gladesAmount,
          maxYears,
          GetDifficultyName()
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return state.amount / 1f;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/1";
    }

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // The tally is checked before the year limit, so the text keeps showing done after the
      // deadline passes.
      if (DiscoveredEnough(state))
        return GetDoneText();
      if (IsTooLate())
        return GetNAText();

      return $"{state.inGameProgress}/{gladesAmount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= 1;
    }

    public void GladeDiscovered(GoalState state, State.GladeState glade)
    {
      if (state.completed)
        return;

      if (!IsSufficientDifficulty())
        return;

      // The check compares enum values, so a glade counts when its level is not below danger in
      // the enum's declared order.
      if (SO.GladesService.GetDangerLevel(glade) < danger)
        return;

      if (IsTooLate())
        return;

      state.inGameProgress++;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed)
        return;

      if (!hasWon || !DiscoveredEnough(state))
      {
        // A loss, or a win with too few discoveries, throws away this game's tally so the next
        // game starts from zero.
        state.inGameProgress = 0;
        return;
      }

      state.amount++;
      state.completed = IsCompleted(state);
    }

    public override void OnGameReset(GoalState state)
    {
      if (state.completed)
        return;

      state.inGameProgress = 0;
    }

    private bool DiscoveredEnough(GoalState state)
    {
      return state.inGameProgress >= gladesAmount;
    }

    private bool IsTooLate()
    {
      // A maxYears of zero or less turns the deadline off.
      return maxYears > 0 && SO.CalendarService.Year > maxYears;
    }
  }

}
