/*
 * Defines the narration requirement types. Each one answers IsRequirementMeet from meta, world or
 * game-history state. NarrationRequirement routes every check through IsMeet, which passes
 * everything in narration debug mode, and also lets the requirements serve as topic requirements.
 * GameHistoryRequirement adds a streak check over the most recent history records, and subclasses
 * decide what counts as a matching game.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;
using Rendania.Services;
using Rendania.Model.State;
using Rendania.Model.Meta;

namespace Rendania.Model.Narration {
  public abstract class NarrationRequirement : TopicRequirement {

    protected abstract bool IsRequirementMeet();

    /// <summary>
    /// In debug mode with narration debugging on, the real check is skipped and the requirement
    /// passes.
    /// </summary>
    public bool IsMeet() {
      if (IsDebugMode && DebugModes.Narration) {
        return true;
      }
      return IsRequirementMeet();
    }

    /// <summary>
    /// Lets a narration requirement act as a topic requirement. The topic argument is ignored and
    /// the plain check is used.
    /// </summary>
    protected override bool IsRequirementMeet(TopicModel topic) {
      return IsMeet();
    }
  }

  public class WorldEventCompletedThisCycleRequirement : NarrationRequirement {

    [SerializeField]
    WorldEventModel model;

    /// <summary>
    /// Compares the event by name against the current cycle's finished events.
    /// </summary>
    protected override bool IsRequirementMeet() {
      return WorldStateService.Cycle.finishedEvents.Contains(model.Name);
    }
  }

  public class UncollectedGoalsRequirement : NarrationRequirement {

    [SerializeField] int minAmount = 4;

    /// <summary>
    /// Passes when the number of goals waiting to be collected is at least minAmount, which
    /// defaults to 4.
    /// </summary>
    protected override bool IsRequirementMeet() {
      return GoalsService.CountGoalsToCollect() >= minAmount;
    }
  }

  public class HasTagRequirement : NarrationRequirement {

    [SerializeField] ModelTag tag;

    protected override bool IsRequirementMeet() {
      return MetaStateService.Narration.tags.Contains(tag.Name);
    }
  }

  public class LacksTagRequirement : NarrationRequirement {

    [SerializeField] ModelTag tag;

    /// <summary>
    /// The negation of HasTagRequirement: passes only while the tag's name is not in the narration
    /// tags.
    /// </summary>
    protected override bool IsRequirementMeet() {
      return !MetaStateService.Narration.tags.Contains(tag.Name);
    }
  }

  public class FinishedGameWithResultRequirement : NarrationRequirement {

    [SerializeField] ResultType result;
    [SerializeField] int minAmount;
    [SerializeField] int maxAmount;

    /// <summary>
    /// Both bounds are inclusive. With min 1 and max 3, 0 or 4 games fail and 1 to 3 pass; if max
    /// is below min, nothing passes.
    /// </summary>
    protected override bool IsRequirementMeet() {
      return GetAmount() >= minAmount
        && GetAmount() <= maxAmount;
    }

    /// <summary>
    /// Finished, the default, falls through to the total count of finished games.
    /// </summary>
    int GetAmount() {
      if (result == ResultType.Won) return MetaStateService.Stats.gamesWon;
      if (result == ResultType.Lost) return MetaStateService.Stats.gamesLost;
      return MetaStateService.Stats.gamesFinished;
    }

    enum ResultType { Finished, Won, Lost }
  }

  public class GameResultStreakOnDifficultyRequirement : GameHistoryRequirement {

    [SerializeField]
    bool hasWon = true;
    [SerializeField]
    AmountOperator difficultyOperator;
    [SerializeField]
    DifficultyModel difficulty;

    /// <summary>
    /// A record matches when its win flag equals hasWon and its difficulty index passes the
    /// operator against the configured difficulty's index.
    /// </summary>
    protected override bool IsMatching(GameHistoryState state) {
      return state.hasWon == hasWon && IsMatchingDifficulty(state);
    }

    bool IsMatchingDifficulty(GameHistoryState state) {
      // The record's difficulty index is the first operand and the configured index the second, so
      // for an operator like "greater" the game's difficulty must exceed the target.
      return AmountCalculator.AmountMatch(
        Settings.GetDifficulty(state.difficulty).index,
        difficulty.index,
        difficultyOperator);
    }
  }

  /// <summary>
  /// Checks a streak over the first gamesAmount history records. Fewer records than that fails
  /// outright. Games not longer than minGameTimeInMinutes are skipped: they use up a slot but can
  /// never break the streak.
  /// </summary>
  public abstract class GameHistoryRequirement : NarrationRequirement {

    [SerializeField]
    int gamesAmount = 4;
    [SerializeField]
    int minGameTimeInMinutes = 60;

    protected abstract bool IsMatching(GameHistoryState state);

    protected override bool IsRequirementMeet() {
      if (MetaStateService.GamesHistory.records.Count < gamesAmount) {
        return false;
      }

      // For example, with gamesAmount 4 and records where the second game was short and did not
      // match, only games 1, 3 and 4 need to match. If all four are short, the check passes.
      for (int i = 0; i < gamesAmount; i++) {
        if (WasGameLongEnough(MetaStateService.GamesHistory.records[i])
          && !IsMatching(MetaStateService.GamesHistory.records[i])) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// gameTime is compared with minutes × 60, so the default of 60 means it must exceed 3600.
    /// Exactly 3600 counts as too short.
    /// </summary>
    bool WasGameLongEnough(GameHistoryState state) {
      return state.gameTime > minGameTimeInMinutes * 60;
    }
  }

  public class TradingValueStreakRequirement : GameHistoryRequirement {

    [SerializeField]
    float valueInAmbers;
    [SerializeField]
    AmountOperator valueInAmbersOperator;

    /// <summary>
    /// A negative stored value never matches, which breaks the streak for any long enough game that
    /// has one.
    /// </summary>
    protected override bool IsMatching(GameHistoryState state) {
      if (state.tradeValueInAmbers < 0) {
        return false;
      }

      // The record's value is the first operand and the configured threshold the second.
      return AmountCalculator.AmountMatch(
        state.tradeValueInAmbers, valueInAmbers, valueInAmbersOperator);
    }
  }

  public class BuildingsMovedStreakRequirement : GameHistoryRequirement {

    [SerializeField]
    int buildingsMoved;
    [SerializeField]
    AmountOperator buildingsMovedOperator;

    /// <summary>
    /// As with trade value, a negative moved count never matches.
    /// </summary>
    protected override bool IsMatching(GameHistoryState state) {
      if (state.buildingsMovedAmount < 0) {
        return false;
      }

      return AmountCalculator.AmountMatch(
        state.buildingsMovedAmount, buildingsMoved, buildingsMovedOperator);
    }
  }

  public class HearthCorruptedLastGameRequirement : NarrationRequirement {

    [SerializeField]
    int amount;
    [SerializeField]
    AmountOperator amountOperator;

    /// <summary>
    /// Looks only at record index 0 and fails when there is no history at all.
    /// </summary>
    protected override bool IsRequirementMeet() {
      if (MetaStateService.GamesHistory.records.Count < 1) {
        return false;
      }
      return IsMatching(MetaStateService.GamesHistory.records[0]);
    }

    /// <summary>
    /// A negative corrupted count never matches. Otherwise the count is compared against amount
    /// with the chosen operator.
    /// </summary>
    bool IsMatching(GameHistoryState state) {
      if (state.hearthCorruptedAmount < 0) {
        return false;
      }

      return AmountCalculator.AmountMatch(
        state.hearthCorruptedAmount, amount, amountOperator);
    }
  }

  public class NoInstitutionBuildStreakRequirement : GameHistoryRequirement {

    /// <summary>
    /// Matches only games whose institution build count is exactly 0.
    /// </summary>
    protected override bool IsMatching(GameHistoryState state) {
      return state.institutionsBuildAmount == 0;
    }
  }

  public class NoHubUpgradedStreakRequirement : GameHistoryRequirement {

    /// <summary>
    /// Matches only games whose max hub level is recorded as -1.
    /// </summary>
    protected override bool IsMatching(GameHistoryState state) {
      return state.maxHubLevel == -1;
    }
  }

  public class MetaRewardRequirement : NarrationRequirement {

    public MetaRewardModel reward;
    public bool hasToBeUnlocked = true;

    /// <summary>
    /// With hasToBeUnlocked false, the reward must be absent from the active rewards for the
    /// requirement to pass.
    /// </summary>
    protected override bool IsRequirementMeet() {
      return MetaStateService.Rewards.activeRewards.Contains(reward.Name) == hasToBeUnlocked;
    }
  }
}
