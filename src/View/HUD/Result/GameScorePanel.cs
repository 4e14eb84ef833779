/*
 * Shows the end-of-game score breakdown when enabled. Outside tutorials it writes the difficulty's
 * score multiplier, builds a fresh score list through ScoreCalculator, fills one slot per entry,
 * hides the rest and writes the point total. In a tutorial biome the panel hides itself.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Result
{

	public class GameScorePanel : GameMB
	{
		[SerializeField] TMP_Text scoreCounter;
		[SerializeField] TMP_Text multiplierText;
		[SerializeField] List<ScoreSlot> scoreSlots;

		void OnEnable()
		{
			SetUp();
		}

		void SetUp()
		{
			if (!ShouldShowScore())
			{
				SetActive(false);
				return;
			}

			SetUpMultiplier();
			SetUpScore();
			SetActive(true);

		}

		void SetUpScore()
		{
			// A new calculator is built on each enable, so the list reflects the state at that
			// moment.
			var scores = new ScoreCalculator().GetScore();

			int idx = 0;
			foreach (var score in scores)
			{
				this.GetOrCreate<ScoreSlot>(scoreSlots, idx++)
					.SetUp(score);
			}

			this.HideRest<ScoreSlot>(scoreSlots, idx);

			// The total sums points that were already scaled by the multiplier, so it matches the
			// slots shown.
			scoreCounter.text = GetText("GameUI_GameResult_Score", scores.Sum(s => s.points));
		}

		void SetUpMultiplier()
		{
			// "n1" formats the multiplier with one decimal, so 2 shows as 2.0 and 1.5 as 1.5.
			multiplierText.text = GetText("GameUI_GameResult_Multiplier", BiomeService.Difficulty.scoreMultiplier.ToString("n1"));
		}

		bool ShouldShowScore()
		{
			return !TutorialService.IsAnyTutorial(Biome);
		}

		void EditorSetUp()
		{
			this.EnsureComponent(scoreCounter, out scoreCounter, path: "RewardsHeader");
			this.EnsureArray(scoreSlots, out scoreSlots);
		}
	}


}
