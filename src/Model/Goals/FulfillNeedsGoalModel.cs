/*
 * Completes the first time every need of the chosen category is met at once for all races
 * currently present; when category is null, every need is checked. The game polls OnUpdate, and
 * once the fulfilled count reaches the maximum count, amount rises to 1 and completed is set.
 * GameFinished is empty, so state changes only during play.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Fulfill Needs")]
  public class FulfillNeedsGoalModel : GoalModel
  {
    [AllowedNull]
    public NeedCategoryModel category;

    protected override string GetDescriptionInfo => "{0} - category name, {1} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          category?.displayName,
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

      return $"{CountFulfilledNeeds()}/{CountMaxNeeds()}";
    }

    public override bool IsCompleted(GoalState state)
    {
      // A single moment of full satisfaction is enough, so any positive amount completes the goal.
      return state.amount > 0;
    }

    public void OnUpdate(GoalState state)
    {
      if (state.completed)
        return;

      if (!IsSufficientDifficulty())
        return;

      // Both the maximum and the fulfilled count skip races with no villagers.
      if (CountFulfilledNeeds() < CountMaxNeeds())
        return;

      // This point is reached when both counts match. With no villagers of any race, both counts
      // are zero and the goal completes as well.
      state.amount++;
      state.completed = IsCompleted(state);
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {

    }

    private int CountFulfilledNeeds()
    {
      var fulfilled = 0;

      foreach (var race in SO.RacesService.Races)
      {
        if (SO.VillagersService.GetRaceAmount(race.Name) == 0)
          continue;

        // A need counts as fulfilled when the resolve service reports zero villagers of that race
        // who are not impacted by the need's effect.
        foreach (var need in race.needs)
          if (CategoryMatch(need))
            if (SO.ResolveService.GetAmountOfNotImpacted(race.Name, need.effect) == 0)
              fulfilled++;
      }

      return fulfilled;
    }

    private int CountMaxNeeds()
    {
      var count = 0;

      foreach (var race in SO.RacesService.Races)
      {
        if (SO.VillagersService.GetRaceAmount(race.Name) == 0)
          continue;

        foreach (var need in race.needs)
          if (CategoryMatch(need))
            count++;
      }

      return count;
    }

    private bool CategoryMatch(NeedModel need)
    {
      // A null category applies no filter and matches every need.
      if (category == null)
        return true;

      return need.category == category;
    }

  }

}
