/*
 * Turns game quantities into hostility points, one bucket per hostility source, kept in the shared
 * hostility state. Event subscriptions (years, revealed glades, villagers, reputation penalty,
 * removed resources) and a repeating poll (woodcutter count, burning hearths) feed each source a
 * raw amount. SetSource converts that amount into scaled points and sends only the difference from
 * the stored points to HostilityService.ChangePoints. Effect-driven hostility goes into two
 * sources that are created on first use, and owners can block a source so that it yields zero
 * points. Per-source point changes and blocks live in the effects state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.MapObjects;
using UnityEngine.Assertions;

namespace Rendania.Services
{
	public class HostilityMonitor : Serviceable
	{
		/// <summary>
		/// Owned by HostilityService; every subscription made here is added to it, so all of them
		/// are disposed together with the service.
		/// </summary>
		private readonly CompositeDisposable destroyDisposables;
		private HostilityDifficulty Difficulty => BiomeService.Hostility;
		private BiomeHostilityConfig Config => Biome.hostility;
		private HostilityState State => StateService.Hostility;
		/// <summary>
		/// Maps each source to the owners currently blocking it; the same owner may appear more
		/// than once.
		/// </summary>
		private Dictionary<HostilitySource, List<string>> SourceBlocks => StateService.Effects.hostilitySourceBlocks;

		public HostilityMonitor(CompositeDisposable destroyDisposables)
		{
			this.destroyDisposables = destroyDisposables;
		}

		public void SetUp()
		{
			PrepareForEvents();
			GameServices.AddLoadingCallback(SetUpSlowUpdate);
		}

		/// <summary>
		/// Registered through a loading callback, so polling starts only once loading is done.
		/// </summary>
		private void SetUpSlowUpdate()
		{
			// Polls values that have no change events here; ValidateSource keeps repeated ticks
			// from rewriting sources that did not change.
			RXService.Interval(1, true).Subscribe(_ => SlowUpdate()).AddTo(destroyDisposables);
		}

		private void SlowUpdate()
		{
			UpdateWoodcutters();
			UpdateBurningHearths();
		}

		private void UpdateWoodcutters()
		{
			ValidateSource(HostilitySource.Woodcutter, VillagersService.GetProfessionCount(Config.woodcutterProfession.Name));
		}

		private void UpdateBurningHearths()
		{
			ValidateSource(HostilitySource.BurningHearth, BuildingsService.Hearths.Values.Count(h => h.state.burningTimeLeft > 0));
		}

		private void PrepareForEvents()
		{
			// Event subscriptions
			CalendarService.OnYearChanged
				.Subscribe(YearChanged)
				.AddTo(destroyDisposables);
			GladesService.OnGladeRevealed
				.Where(GladesService.IsNotInitialGlade)
				.Subscribe(GladeRevealed)
				.AddTo(destroyDisposables);
			VillagersService.OnNewVillager
				.Subscribe(_ => NewVillager())
				.AddTo(destroyDisposables);
			VillagersService.OnVillagerRemoved
				.Subscribe(_ => VillagerRemoved())
				.AddTo(destroyDisposables);
			ReputationService.OnReputationPenaltyChanged
				.Subscribe(_ => ReputationPenaltyChanged())
				.AddTo(destroyDisposables);
			ResourcesService.OnResourceRemoved
				.Subscribe(_ => OnResourceRemoved())
				.AddTo(destroyDisposables);
		}

		private void VillagerRemoved()
		{
			DecrementSource(HostilitySource.Villager);
		}

		private void NewVillager()
		{
			IncrementSource(HostilitySource.Villager);
		}

		private void OnResourceRemoved()
		{
			IncrementSource(HostilitySource.NaturalResourceRemoved);
		}

		private void ReputationPenaltyChanged()
		{
			// The int cast drops any fractional part of the penalty.
			ValidateSource(HostilitySource.ReputationPenalty, (int)ReputationService.ReputationPenalty.Value);
		}

		private void GladeRevealed(GladeState glade)
		{
			// Forbidden glades go to ForbiddenGlade when the biome configures it. Otherwise both
			// forbidden and dangerous glades go to DangerousGlade if configured, and everything
			// else goes to Glade. SetSource ignores sources the biome does not configure.
			DangerLevel dangerLevel = GladesService.GetDangerLevel(glade);
			if (dangerLevel == DangerLevel.Forbidden && Config.HasSource(HostilitySource.ForbiddenGlade))
			{
				IncrementSource(HostilitySource.ForbiddenGlade);
				return;
			}

			if (dangerLevel == DangerLevel.Dangerous || dangerLevel == DangerLevel.Forbidden)
			{
				if (Config.HasSource(HostilitySource.DangerousGlade))
				{
					IncrementSource(HostilitySource.DangerousGlade);
					return;
				}
			}

			IncrementSource(HostilitySource.Glade);
		}

		private void YearChanged(int year)
		{
			// Subtracting one makes the first year count as zero.
			SetSource(HostilitySource.Year, year - 1);
		}

		public void SetSource(HostilitySource source, int amount)
		{
			if (!Config.HasSource(source))
			{
				return;
			}

			// Integer division counts full steps. For example, amount 7 with 3 per step gives 2
			// steps; with 5 config points and a +1 change that is 12 points, which becomes 18 at
			// multiplier 1.5.
			int newPoints = amount / Config.GetAmountFor(source);
			// The previous points are read before being overwritten, so the service receives only
			// the delta (18 - 10 = 8 in the example).
			int changePoint = State.sources[source].points;
			int points = GetPointsFor(source, newPoints, MultiplyStrategy.PositiveAmountOnly);
			State.sources[source].points = points;
			State.sources[source].sourceAmount = amount;
			HostilityService.ChangePoints(points - changePoint);
		}

		public int GetSource(HostilitySource source)
		{
			return State.sources[source].sourceAmount;
		}

		public int GetPointsFor(HostilitySource source)
		{
			return State.sources[source].points;
		}

		/// <summary>
		/// Positive amounts go to the negative-effects source and are always scaled by difficulty.
		/// Zero or negative amounts go to the positive-effects source unscaled.
		/// </summary>
		public void AddEffectHostility(int amount)
		{
			if (amount > 0)
			{
				AddNegativeEffectHostility(amount);
			}
			else
			{
				AddPositiveEffectHostility(amount);
			}
		}

		/// <summary>
		/// The amount is negated but routed by its original sign, so it reverses an earlier
		/// AddEffectHostility with the same amount in the same bucket.
		/// </summary>
		public void RemoveEffectHostility(int amount)
		{
			if (amount > 0)
			{
				AddNegativeEffectHostility(-amount);
			}
			else
			{
				AddPositiveEffectHostility(-amount);
			}
		}

		private void AddSource(HostilitySource source)
		{
			State.sources.Add(source, new HostilitySourceState());
			SortSources();
		}

		private void SortSources()
		{
			// Rebuilds the dictionary in the order of Config.sources. Sources missing from the
			// config get index -1 and sort first.
			State.sources = State.sources.OrderBy(sr => Array.FindIndex(Config.sources, s => s.source == sr.Key)).ToDictionary(s => s.Key, s => s.Value);
		}

		private void AddNegativeEffectHostility(int amount)
		{
			if (!State.sources.ContainsKey(HostilitySource.EffectsNegative))
			{
				AddSource(HostilitySource.EffectsNegative);
			}

			// Negative-effect points are always multiplied, so difficulty scales effect penalties
			// too.
			int points = GetMultipliedAmount(amount, MultiplyStrategy.Always);
			State.sources[HostilitySource.EffectsNegative].points += points;
			HostilityService.ChangePoints(points);
		}

		private void AddPositiveEffectHostility(int amount)
		{
			if (!State.sources.ContainsKey(HostilitySource.EffectsPositive))
			{
				AddSource(HostilitySource.EffectsPositive);
			}

			// Positive-effect points are never multiplied.
			int points = GetMultipliedAmount(amount, MultiplyStrategy.Never);
			State.sources[HostilitySource.EffectsPositive].points += points;
			HostilityService.ChangePoints(points);
		}

		private void RecalculateSource(HostilitySource source)
		{
			// Reapplies the stored amount, so changes to modifiers or blocks take effect without a
			// new source event.
			SetSource(source, GetSourceAmount(source));
		}

		private void ValidateSource(HostilitySource source, int externalAmount)
		{
			// SetSource runs only on a mismatch, so the poll adds no work while values are steady.
			if (GetSourceAmount(source) != externalAmount)
			{
				SetSource(source, externalAmount);
			}
		}

		private void IncrementSource(HostilitySource source)
		{
			SetSource(source, GetSourceAmount(source) + 1);
		}

		private void DecrementSource(HostilitySource source)
		{
			SetSource(source, GetSourceAmount(source) - 1);
		}

		private enum MultiplyStrategy
		{
			Always,
			PositiveAmountOnly,
			Never,
		}

		public int GetPointsForEachSource(HostilitySource source)
		{
			if (!Config.HasSource(source))
			{
				return 0;
			}

			// Shows the points one step of this source is worth, including effect changes and
			// difficulty. Blocks are not checked.
			return GetMultipliedAmount(Config.GetPointsFor(source) + GetChangeFor(source), MultiplyStrategy.PositiveAmountOnly);
		}

		private int GetPointsFor(HostilitySource source, int amount, MultiplyStrategy strategy)
		{
			// A blocked source yields zero, so SetSource sends a negative delta equal to its
			// current points.
			if(IsBlocked(source))
			{
				return 0;
			}

			return GetMultipliedAmount((Config.GetPointsFor(source) + GetChangeFor(source)) * amount, strategy);
		}

		private int GetChangeFor(HostilitySource source)
		{
			if(!StateService.Effects.hostilitySourceChanges.ContainsKey(source))
			{
				return 0;
			}

			return StateService.Effects.hostilitySourceChanges[source];
		}

		public void ChangeSource(HostilitySource source, int change)
		{
			if (!StateService.Effects.hostilitySourceChanges.ContainsKey(source))
			{
				StateService.Effects.hostilitySourceChanges.Add(source, 0);
			}

			// The change accumulates on top of earlier changes, then the source is recalculated
			// with its current amount.
			StateService.Effects.hostilitySourceChanges[source] += change;
			RecalculateSource(source);
		}

		private int GetSourceAmount(HostilitySource source)
		{
			if (!State.sources.ContainsKey(source))
			{
				return 0;
			}
			return State.sources[source].sourceAmount;
		}

		private int GetMultipliedAmount(int baseAmount, MultiplyStrategy strategy)
		{
			switch (strategy)
			{
				case MultiplyStrategy.Always:
					return UnityEngine.Mathf.RoundToInt(Difficulty.multiplayer * baseAmount);
				case MultiplyStrategy.PositiveAmountOnly:
					// Zero and negative bases pass through unscaled, so difficulty only amplifies
					// increases. With multiplier 1.5, 4 becomes 6 and -4 stays -4.
					if (baseAmount <= 0)
					{
						return baseAmount;
					}
					else
					{
						return UnityEngine.Mathf.RoundToInt(Difficulty.multiplayer * baseAmount);
					}
				case MultiplyStrategy.Never:
					return baseAmount;
				default:
					throw new NotImplementedException(strategy.ToString());
			}
		}

		public void BlockSource(HostilitySource source, string owner)
		{
			if (!SourceBlocks.ContainsKey(source))
			{
				SourceBlocks.Add(source, new List<string>());
			}
			// Each call appends, so an owner that blocks twice must release twice.
			SourceBlocks[source].Add(owner);
			RecalculateSource(source);
		}
		    
		public void ReleaseSource(HostilitySource source, string owner)
		{
			if (!SourceBlocks.ContainsKey(source))
			{
				return;
			}
			// Removes one occurrence of the owner; the source stays blocked while any owner
			// remains.
			SourceBlocks[source].Remove(owner);
			RecalculateSource(source);
		}

		private bool IsBlocked(HostilitySource source)
		{
			return SourceBlocks.ContainsKey(source) && SourceBlocks[source].Count > 0;
		}
	}
}
