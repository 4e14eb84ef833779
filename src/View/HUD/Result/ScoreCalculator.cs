/*
 * Builds the score entries for the end-of-game breakdown from game state and the challenge config.
 * GetScore starts a new list and runs the scoring steps in a fixed order, which is the order the
 * entries appear in. Each source adds at most one entry. Flat bonuses use one Add overload;
 * per-unit bonuses use the other, which shows the count in the label and drops counts of zero or
 * less. All points are scaled by the difficulty's score multiplier and rounded.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Services;
using UnityEngine;

namespace Rendania.View.HUD.Result
{
	public class ScoreCalculator : Serviceable
	{

		ChallengeConfig Config => Settings.challengeConfig;

		List<ScoreData> scores;

		public List<ScoreData> GetScore()
		{
			// A fresh list on each call keeps repeated calls from appending to earlier results.
			scores = new List<ScoreData>();
			AddWinScore();
			AddReputationScore();
			AddImpatienceLeftScore();
			AddOrdersScore();
			AddGladesScore();
			AddNoVillagerDiedScore();
			AddNoVillagerLeftScore();
			AddMaxImpatienceScore();
			AddYearsScore();
			AddPopulationScore();
			AddCurrencyScore();
			return scores;
		}

		void AddWinScore()
		{
			if (!HasWon()) return;
			Add(Config.winScore);
		}

		void AddReputationScore()
		{
			// The cast truncates the reputation value, so 7.9 counts as 7.
			Add(Config.perReputationScore, (int)ReputationService.Reputation.Value);
		}

		void AddImpatienceLeftScore()
		{
			// Units are the penalty still needed to lose, truncated; with 10 to lose and 3.5
			// accrued, 6.5 becomes 6.
			Add(Config.perImpatienceLeftScore, (int)GetReputationPenaltyLeft());
		}

		void AddOrdersScore()
		{
			Add(Config.perOrderCompletedScore, OrdersService.CountCompletedOrders());
		}

		void AddGladesScore()
		{
			// Regular events count every relic that isn't dangerous; dangerous and forbidden ones
			// are counted by exact danger level.
			Add(Config.perRegularEventSolvedScore, StateService.Stats.relicsResolved.Count(r => !Settings.GetRelic(r.model).IsDangerous));
			Add(Config.perDangerousEventSolvedScore, StateService.Stats.relicsResolved.Count(r => Settings.GetRelic(r.model).dangerLevel == DangerLevel.Dangerous));
			Add(Config.perForbiddenEventSolvedScore, StateService.Stats.relicsResolved.Count(r => Settings.GetRelic(r.model).dangerLevel == DangerLevel.Forbidden));
		}

		void AddNoVillagerLeftScore()
		{
			if (StateService.Stats.leftVillagers != 0) return;
			Add(Config.noVillagerLeftScore);
		}

		void AddNoVillagerDiedScore()
		{
			if (StateService.Stats.deadVillagers != 0) return;
			Add(Config.noVillagerDiedScore);
		}

		void AddMaxImpatienceScore()
		{
			// Tiers are tested from T1 with strict less-than, and only the first match scores.
			// With thresholds 2, 5 and 10, a max penalty of 4 earns the T2 bonus, and 10 or more
			// earns none.
			if (StateService.Stats.maxReputationPenalty < Config.maxImpatienceForT1)
			{
				Add(Config.maxImpatienceT1Score, Config.maxImpatienceForT1.ToString());
			}
			else if (StateService.Stats.maxReputationPenalty < Config.maxImpatienceForT2)
			{
				Add(Config.maxImpatienceT2Score, Config.maxImpatienceForT2.ToString());
			}
			else if (StateService.Stats.maxReputationPenalty < Config.maxImpatienceForT3)
			{
				Add(Config.maxImpatienceT3Score, Config.maxImpatienceForT3.ToString());
			}
		}

		void AddYearsScore()
		{
			// Years follow the same rule: an earlier year matches an earlier tier, and a year at
			// or past yearsForT4 earns nothing.
			if (CalendarService.Year < Config.yearsForT1)
			{
				Add(Config.yearsT1Score, Config.yearsForT1.ToString());
			}
			else if (CalendarService.Year < Config.yearsForT2)
			{
				Add(Config.yearsT2Score, Config.yearsForT2.ToString());
			}
			else if (CalendarService.Year < Config.yearsForT3)
			{
				Add(Config.yearsT3Score, Config.yearsForT3.ToString());
			}
			else if (CalendarService.Year < Config.yearsForT4)
			{
				Add(Config.yearsT4Score, Config.yearsForT4.ToString());
			}
		}

		void AddPopulationScore()
		{
			// Population is tested with at-least comparisons from T1 down, and only the first
			// match scores. With thresholds 30, 20 and 10, 25 villagers earn the T2 bonus and 5
			// earn none.
			if (VillagersService.VillagerCount >= Config.populationForT1)
			{
				Add(Config.populationT1Score, Config.populationForT1.ToString());
			}
			else if (VillagersService.VillagerCount >= Config.populationForT2)
			{
				Add(Config.populationT2Score, Config.populationForT2.ToString());
			}
			else if (VillagersService.VillagerCount >= Config.populationForT3)
			{
				Add(Config.populationT3Score, Config.populationForT3.ToString());
			}
		}

		void AddCurrencyScore()
		{
			// Currency uses the same at-least chain, reading the stored amount of the trade
			// currency again for each comparison.
			if (GetCurrencyAmount() >= Config.currencyForT1)
			{
				Add(Config.currencyT1Score, Config.currencyForT1.ToString());
			}
			else if (GetCurrencyAmount() >= Config.currencyForT2)
			{
				Add(Config.currencyT2Score, Config.currencyForT2.ToString());
			}
			else if (GetCurrencyAmount() >= Config.currencyForT3)
			{
				Add(Config.currencyT3Score, Config.currencyForT3.ToString());
			}
		}

		bool HasWon()
		{
			return StateService.GameObjectives.hasWon;
		}

		float GetReputationPenaltyLeft()
		{
			return ReputationService.GetReputationPenaltyToLoose() - ReputationService.ReputationPenalty.Value;
		}

		int GetCurrencyAmount()
		{
			return StorageService.GetAmount(Settings.tradeCurrency.Name);
		}

		private void Add(ChallengeScoreSource source, string tooltipArg = null)
		{
			var slot = new ScoreData
			{
				label = source.label.Text,
				tooltip = GetTooltipText(source, tooltipArg),
				points = GetFullPoints(source.basePoints)
			};
			scores.Add(slot);
		}

		private void Add(ChallengeScoreSource source, int amount, string tooltipArg = null)
		{
			// Counts of zero or less add no entry, so with no completed orders there is no orders
			// line.
			if (amount <= 0) return;

			var slot = new ScoreData
			{
				label = $"{source.label.Text} ({amount})",
				tooltip = GetTooltipText(source, tooltipArg),
				points = GetFullPoints(source.basePoints * amount),
				amount = amount
			};
			scores.Add(slot);
		}

		static string GetTooltipText(ChallengeScoreSource source, string tooltipArg)
		{
			// With an argument, the tooltip text is used as a format string and the tier threshold
			// fills its placeholder.
			return tooltipArg == null ? source.tooltip.Text : string.Format(source.tooltip.Text, tooltipArg);
		}

		int GetFullPoints(int amount)
		{
			return Mathf.RoundToInt(amount * BiomeService.Difficulty.scoreMultiplier);
		}
	}
}
