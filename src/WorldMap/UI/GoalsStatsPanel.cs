/*
 * Shows meta-progress statistics: completed goals, games played, won and lost, the win ratio as a
 * percentage and total play time. Every value is rewritten each frame from the meta state, so the
 * panel needs no refresh calls but reformats every text per frame.
 */
using System;
using System.Linq;
using Rendania.Model.State;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI {
public class GoalsStatsPanel : MB {
	[SerializeField] TMP_Text completedGoals;
	[SerializeField] TMP_Text gamesStarted;
	[SerializeField] TMP_Text gamesWon;
	[SerializeField] TMP_Text gamesLost;
	[SerializeField] TMP_Text winRatio;
	[SerializeField] TMP_Text timeSpent;

	private MetaStats Stats => MB.MetaStateService.Stats;

	#region Setup

	void Update() {
		SetUpValues();
	}

	void SetUpValues() {
		completedGoals.text = CountCompletedGoals().ToString();
		gamesStarted.text = GetGamesStarted().ToString();
		gamesLost.text = Stats.gamesLost.ToString();
		gamesWon.text = Stats.gamesWon.ToString();
		winRatio.text = MB.TextsService.GetPercentage(GetWinRatio().RoundToPerc());
		timeSpent.text = MB.RichTextService.FormatSpan(TimeSpan.FromSeconds(Stats.timeSpentInGame), @"d\.hh\:mm\:ss");
	}

	#endregion

	/// <summary>
	/// Games started is derived as lost plus won, so it counts only games that ended in a win or a
	/// loss.
	/// </summary>
	private int GetGamesStarted() => Stats.gamesLost + Stats.gamesWon;

	private float GetWinRatio() {
		// Zero games would divide by zero, so 0 is returned and 0% is shown; with 3 won out of 4,
		// the ratio is 0.75.
		if (GetGamesStarted() == 0) {
			return 0;
		}

		return (float)Stats.gamesWon / GetGamesStarted();
	}

	private int CountCompletedGoals()
		=> MB.MetaStateService.Goals.goals.Count(g => g.completed);

	void EditorSetUp() {
		this.EnsureComponent(ref completedGoals, "CompletedGoals/Value");
		this.EnsureComponent(ref gamesStarted, "GamesStarted/Value");
		this.EnsureComponent(ref gamesWon, "GamesWon/Value");
		this.EnsureComponent(ref gamesLost, "GamesLost/Value");
		this.EnsureComponent(ref winRatio, "WinRatio/Value");
		this.EnsureComponent(ref timeSpent, "TimeSpent/Value");
	}
}
}
