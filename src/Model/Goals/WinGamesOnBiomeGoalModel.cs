/*
 * Counts won games played on one configured biome at a sufficient difficulty toward a target of
 * amount wins. Progress changes only in GameFinished, which ignores the call once the goal is
 * completed or the game was lost, then increments the stored count and recomputes completion.
 */
using Rendania.Model.State;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games On Biome")]
  public class WinGamesOnBiomeGoalModel : GoalModel
  {
    public int amount;
    public BiomeModel biome;

    /// <summary>
    /// Escaped braces make this the literal text "{0} - required, ..." that names the argument
    /// order GetDescription passes to GetText.
    /// </summary>
    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - biome, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, biome.displayName, GetDifficultyName());

    /// <summary>
    /// The float cast avoids integer division, so 3 of 5 wins gives 0.6 instead of 0.
    /// </summary>
    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      // Compares the current biome reference with the configured asset.
      if (SO.BiomeService.CurrentBiome != biome) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }
  }
}
